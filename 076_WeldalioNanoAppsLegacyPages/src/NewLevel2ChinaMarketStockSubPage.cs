/*
 * Builds a Level-2 quotation sub-page for one security and keeps its widgets following security
 * changes. The constructor splits the root layouter into a chart column on the left and a right
 * panel column. LoadItems then fills the cells with the chart, a bottom tab strip, a header, a
 * status board and two right-hand tab containers. The right column's width and collapse state are
 * read from and written back to personal_center, and the visibility, size and toggle-button
 * handlers all rewrite that column's Width and MinWidth. handled_keyboard_event switches the
 * security, updates the industry tab header from an async reply and shows or hides bottom tabs by
 * market. Most bottom tabs create their content only on their first mouse press.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.UI.Controls;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Members this class uses but does not declare come from QuotationSubPage. These include
    /// ChartGridModule, BottomContainer, page_name, _security, right_layouter, bottom_layouter,
    /// btn_lgt and tab_index. page_name is the key for stored layout values, the ini section and
    /// the indicator dictionary.
    /// </summary>
    public class NewLevel2ChinaMarketStockSubPage : QuotationSubPage, Weldalio.Sdk.ModuleModel.ISubPageHandlers
    {
        /// <summary>
        /// Bid-ask widget created in MakeRightBottomWidget with the "level2" field set. It sits
        /// above the trading history in the first right-hand tab.
        /// </summary>
        Weldalio.Sdk.ModuleModel.Widget bid_ask_board;
        /// <summary>
        /// News widget for the info tab. It stays null until the info tab is first pressed, so
        /// every handler that touches it checks for null first.
        /// </summary>
        Weldalio.Sdk.ModuleModel.Widget info_box;
        /// <summary>
        /// Root layouter of the page. Its last grid column is the right panel, and several handlers
        /// rewrite that column's Width and MinWidth to show, hide or resize the panel.
        /// </summary>
        readonly Weldalio.Sdk.RecursiveLayouter middle_right_layouter;
        /// <summary>
        /// Tab container placed in the left half of the right panel's lower row, with its tab strip
        /// at the bottom. It holds the detail tab and the chips tab.
        /// </summary>
        readonly Weldalio.Sdk.ModuleModel.WidgetContainer right_container = new Weldalio.Sdk.ModuleModel.WidgetContainer
        {
            TabStripPlacement = System.Windows.Controls.Dock.Bottom,
            TabItemMinWidth = 50,
            HeaderDefualtVisibility = System.Windows.Visibility.Visible,
        };
        /// <summary>
        /// Rows of the right panel. Child0 is the auto-height top row holding the header. Child1 is
        /// the star row below it, split into two columns that are each kept between 200 and 400
        /// pixels.
        /// </summary>
        readonly Weldalio.Sdk.RecursiveLayouter RightLayouterChild0, RightLayouterChild1;
        /// <summary>
        /// Trading history widget under the bid-ask board. MakeGrid2RightBottomWidget sets its
        /// FriendWidget, so this field must already be assigned before that method runs.
        /// </summary>
        Weldalio.Sdk.ModuleModel.Widget transaction_history_nav;
        /// <summary>
        /// Pixel width of the right panel column, 504 by default. A stored value can replace it,
        /// every size change while the panel is visible updates it, and it is written back under
        /// "//right_layout_width".
        /// </summary>
        int watch_part_width = 504;
        /// <summary>
        /// Grid passed in through SetFloatwindowDockgrid. It is handed to the chart module as its
        /// dock_grid, either when the chart is created or immediately if the chart is already
        /// loaded.
        /// </summary>
        System.Windows.Controls.Grid foatGrid;
        /// <summary>
        /// Arguments of the most recent accepted security change. The bottom container's click
        /// handler reads new_security from this object to check its market.
        /// </summary>
        Weldalio.Sdk.KeyboardElfResultCastArgs pre_args = new Weldalio.Sdk.KeyboardElfResultCastArgs();
        /// <summary>
        /// The key is stored as page_name before anything else, because LoadItems and MakeChargroup
        /// read it through ChartGridModule and the header builders.
        /// </summary>
        public NewLevel2ChinaMarketStockSubPage(string Key) : base()
        {
            this.page_name = Key;
            middle_right_layouter = this.MakeRootLayouter();
            // Enables dragging between the chart and the right panel. On mouse release the chart's
            // candle widget restarts its data feed.
            middle_right_layouter.Splitter.IsEnabled = true;
            middle_right_layouter.Splitter.PreviewMouseLeftButtonUp += Splitter_MouseLeftButtonUp;
            // If the stored text is present but not an integer, int.TryParse writes 0 into
            // watch_part_width rather than keeping 504. The IsVisibleChanged handler later falls
            // back to this field only when its own parse yields a positive number.
            var setValue = Weldalio.Sdk.personal_center.instance.GetValue("//right_layout_width");
            if (!string.IsNullOrEmpty(setValue) && !string.IsNullOrWhiteSpace(setValue) && !setValue.Equals("bad_value"))
            {
                int.TryParse(setValue, out watch_part_width);
            }
            // The left cell takes all remaining space as a star column. The right cell is
            // Auto-sized by its content and then clamped below to between 0 and 800 pixels.
            middle_right_layouter.DivideToChilds(System.Windows.Controls.Dock.Left,
              new System.Windows.GridLength(100, System.Windows.GridUnitType.Star),
              System.Windows.GridLength.Auto);
            middle_right_layouter.ActualGrid.ColumnDefinitions.Last().MaxWidth = 800;
            middle_right_layouter.ActualGrid.ColumnDefinitions.Last().MinWidth = 0;
            // ChildCell_0 is the left column holding the chart and the bottom strip. ChildCell_1
            // becomes the inherited right_layouter.
            var left_layouter = middle_right_layouter.ChildCell_0;
            this.right_layouter = middle_right_layouter.ChildCell_1;
            // Registered here so that every resize of the visible panel is recorded and saved.
            this.right_layouter.SizeChanged += Right_layouter_SizeChanged;
            // Left column rows: the chart takes the star row and the bottom tab container sits in
            // the Auto row below it.
            left_layouter.DivideToChilds(System.Windows.Controls.Dock.Top,
                new System.Windows.GridLength(100, System.Windows.GridUnitType.Star),
                System.Windows.GridLength.Auto);
            this.bottom_layouter = left_layouter.ChildCell_1;
            // Right column rows: the header gets an Auto row at the top and the remaining widgets
            // share the star row.
            right_layouter.DivideToChilds(System.Windows.Controls.Dock.Top,
                System.Windows.GridLength.Auto,
                new System.Windows.GridLength(100, System.Windows.GridUnitType.Star));
            // Hiding this splitter means the header row's height cannot be dragged.
            this.right_layouter.Splitter.Visibility = System.Windows.Visibility.Collapsed;
            RightLayouterChild0 = right_layouter.ChildCell_0;
            RightLayouterChild1 = right_layouter.ChildCell_1;
            // The two equal star columns split the row evenly. At 600 pixels each side gets 300,
            // which fits the bounds set below. At 1000 pixels each side would be held to 400 by
            // MaxWidth.
            RightLayouterChild1.DivideToChilds(System.Windows.Controls.Dock.Left, new System.Windows.GridLength(100, System.Windows.GridUnitType.Star), new System.Windows.GridLength(100, System.Windows.GridUnitType.Star));
            RightLayouterChild1.ActualGrid.ColumnDefinitions.First().MinWidth = 200;
            RightLayouterChild1.ActualGrid.ColumnDefinitions.First().MaxWidth = 400;
            RightLayouterChild1.ActualGrid.ColumnDefinitions.Last().MinWidth = 200;
            RightLayouterChild1.ActualGrid.ColumnDefinitions.Last().MaxWidth = 400;
            RightLayouterChild1.Splitter.IsEnabled = true;
            // Restores or zeroes the right column whenever the panel is shown or hidden, for
            // example after the toggle button changes its Visibility.
            this.right_layouter.IsVisibleChanged += Right_layouter_IsVisibleChanged;
            // Must run after every DivideToChilds call above, because it places content into the
            // child cells those calls create.
            LoadItems();
            this.Child = middle_right_layouter;
        }
        /// <summary>
        /// When the panel becomes visible, the saved collapse state decides between a zero-width
        /// column and the remembered pixel width. When it becomes hidden, the column is set to 0
        /// pixels with no minimum.
        /// </summary>
        private void Right_layouter_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                var layoutvalue = Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "collapsed_button");
                // When the saved collapse state contains "quotation_page_right_button", the column
                // gets 0 star width, so it takes no space even though the panel itself is visible.
                if (layoutvalue.Contains("quotation_page_right_button"))
                {
                    middle_right_layouter.ActualGrid.ColumnDefinitions.Last().Width = new System.Windows.GridLength(0, System.Windows.GridUnitType.Star);
                    middle_right_layouter.ActualGrid.ColumnDefinitions.Last().MinWidth = 0;
                }
                else
                {
                    // While expanded, the panel is kept at least 400 pixels wide.
                    middle_right_layouter.ActualGrid.ColumnDefinitions.Last().MinWidth = 400;
                    string value = Weldalio.Sdk.personal_center.instance.GetValue("//right_layout_width");
                    int _width_right;
                    int parsed = -1;
                    int.TryParse(value, out _width_right);
                    parsed = _width_right;
                    // A stored "620" gives a 620-pixel column. An empty or non-numeric value
                    // parses to 0, so the current watch_part_width, for example 504, is kept.
                    watch_part_width = parsed > 0 ? parsed : watch_part_width;
                    middle_right_layouter.ActualGrid.ColumnDefinitions.Last().Width = new System.Windows.GridLength(watch_part_width, System.Windows.GridUnitType.Pixel);
                }
            }
            else
            {
                // MinWidth is cleared first, because a MinWidth of 400 would otherwise stop the
                // 0-pixel width from taking effect.
                this.middle_right_layouter.ActualGrid.ColumnDefinitions.Last().MinWidth = 0;
                middle_right_layouter.ActualGrid.ColumnDefinitions.Last().Width = new System.Windows.GridLength(0, System.Windows.GridUnitType.Pixel);
            }
        }
        /// <summary>
        /// Keeps the column width, the root splitter and the stored width in step with the panel's
        /// actual size.
        /// </summary>
        private void Right_layouter_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            if (!this.right_layouter.IsVisible)
            {
                middle_right_layouter.ActualGrid.ColumnDefinitions.Last().Width = new System.Windows.GridLength(0, System.Windows.GridUnitType.Pixel);
                // The splitter stays disabled while the panel is hidden. The visible branch below
                // turns it back on.
                this.middle_right_layouter.Splitter.IsEnabled = false;
            }
            else
            {
                this.middle_right_layouter.Splitter.IsEnabled = true;
                // The width is truncated to an int, so 612.7 pixels is saved as "612". The third
                // SetValue argument is passed as true.
                this.watch_part_width = (int)e.NewSize.Width;
                middle_right_layouter.ActualGrid.ColumnDefinitions.Last().Width = new System.Windows.GridLength(watch_part_width, System.Windows.GridUnitType.Pixel);
                Weldalio.Sdk.personal_center.instance.SetValue("//right_layout_width", watch_part_width.ToString(), true);
            }
        }

        /// <summary>
        /// Finds the first Widget named "K线" among the chart module's visual children and restarts
        /// its data feed. The null-conditional call does nothing when no such widget exists.
        /// </summary>
        private void Splitter_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var candle = ChartGridModule.find_visual_children<Weldalio.Sdk.ModuleModel.Widget>().FirstOrDefault(it => it.Name == "K线");
            candle?.RestartDataFeed();
        }

        /// <summary>
        /// Stores the grid in every case. It is pushed into the chart only once LoadItems has set
        /// IsLoadedChart. Before that point, CreateChartGridModule applies the stored grid when it
        /// builds the chart.
        /// </summary>
        public override void SetFloatwindowDockgrid(System.Windows.Controls.Grid grid)
        {
            this.foatGrid = grid;
            if (IsLoadedChart)
            {
                (ChartGridModule as Weldalio.Sdk.IQuotationChartSet).dock_grid = this.foatGrid;
            }
        }
        /// <summary>
        /// Builds the chart group through MakeChargroup and attaches a dock grid if one was already
        /// supplied.
        /// </summary>
        protected override Weldalio.Sdk.ModuleModel.Widget CreateChartGridModule()
        {
            var output = MakeChargroup();
            if (foatGrid != null)
            {
                (output as Weldalio.Sdk.IQuotationChartSet).dock_grid = this.foatGrid;
            }
            return output;
        }
        /// <summary>
        /// Supplies the bottom tab container built by MakeBottomContainer, which the base class
        /// exposes as BottomContainer.
        /// </summary>
        protected override Weldalio.Sdk.ModuleModel.WidgetContainer CreateBottomContainer()
        {
            return this.MakeBottomContainer();
        }
        /// <summary>
        /// Becomes true at the end of the chart and right-panel placement in LoadItems.
        /// SetFloatwindowDockgrid checks it before pushing the grid into the chart.
        /// </summary>
        bool IsLoadedChart { get; set; }
        /// <summary>
        /// Places the chart top-left and the header with its tags in the right panel's top row. It
        /// puts the detail and chips tabs in the lower-left right cell and the status board with
        /// its tab strip in the lower-right cell. The bottom container goes in the left column's
        /// lower row.
        /// </summary>
        void LoadItems()
        {
            // L is the same left column that the constructor split into the chart row and the
            // bottom row.
            var L = middle_right_layouter.ChildCell_0;
            L.ChildCell_0.SetContent(ChartGridModule);
            var R = RightLayouterChild1.ChildCell_0;
            var statusStack = new System.Windows.Controls.DockPanel();
            statusStack.AddChild(MakeHeader(page_name), System.Windows.Controls.Dock.Top);
            // The one-pixel top border separates the tags from the header above them.
            var bottomStack = new System.Windows.Controls.Border
            {
                Child = Makeothertags(page_name),
                BorderThickness = new System.Windows.Thickness(0, 1, 0, 0)
            };
            bottomStack.SetBorderBrushKey(Weldalio.UI.BrushKeys.L2);
            statusStack.AddChild(bottomStack, System.Windows.Controls.Dock.Top);
            RightLayouterChild0.SetContent(statusStack);
            // This call must come before MakeGrid2RightBottomWidget further down, because that
            // method links its tape widget to transaction_history_nav, which is created here.
            R.SetContent(MakeRightBottomWidget());
            IsLoadedChart = true;
            // Points bottom_layouter at the same cell the constructor already assigned: the left
            // column's lower row.
            this.bottom_layouter = L.ChildCell_1;
            this.bottom_layouter.SetContent(this.BottomContainer);

            // Puts btn_lgt on the right side of the bottom container's tab strip.
            this.BottomContainer.AddRightControl(this.btn_lgt);
            this.ShowBottomContainer = true;
            // The status board is docked on top, with the trading-details, capital, finance and
            // gene tab container beneath it.
            var topStack = new System.Windows.Controls.DockPanel();
            topStack.AddChild(MakeStatusBoard(), System.Windows.Controls.Dock.Top);
            topStack.AddChild(MakeGrid2RightBottomWidget(), System.Windows.Controls.Dock.Top);
            RightLayouterChild1.ChildCell_1.SetContent(topStack);
        }

        /// <summary>
        /// Sets the trend indicator set to a fixed list and builds candleindicator from the
        /// account's index_show.ini, falling back to a built-in list. It then publishes the candle
        /// set under page_name and registers the new chart group with the drawing tools for this
        /// page.
        /// </summary>
        Weldalio.Sdk.ModuleModel.Widget MakeChargroup()
        {
          
            trendindicator = new HashSet<string> { Weldalio.Sdk.indictorskeys.TrendAndMaPack, Weldalio.Sdk.indictorskeys.VolumePack, Weldalio.Sdk.indictorskeys.YestodayVolumePack,Weldalio.Sdk.indictorskeys.TrendBigMoneyPack, Weldalio.Sdk.indictorskeys.MacdPack, Weldalio.Sdk.indictorskeys.KdjPack, Weldalio.Sdk.indictorskeys.RsiPack, Weldalio.Sdk.indictorskeys.BollfsPack, Weldalio.Sdk.indictorskeys.SaleStrengthPack };
            bool has_candle = false;
            bool has_cfq = false;
            var account = Weldalio.Sdk.NewProtocol.CurrentToken.Info.Account;
            // The path is built from the application base directory and the current account. If
            // the file is missing, candleindicator gets the built-in list below.
            string indexShowPath = System.AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + @"\index_setting\index_show.ini";
            if (System.IO.File.Exists(indexShowPath))
            {
                var iniItems = Weldalio.Core.Protocols.WeldalioHelper.ParseIniFile(indexShowPath, Weldalio.Core.Protocols.WeldalioHelper.ParseIniFlag.SpecialAllowMultiKeyInSameSecion);
                // A "Candle" value in the page's own section takes priority. If it is empty, the
                // "Default" section's value is used.
                var iniContent = Weldalio.Sdk.ini_file.GetPrivateProfileString(iniItems, page_name, "Candle", "");
                var defaultContent = Weldalio.Sdk.ini_file.GetPrivateProfileString(iniItems, "Default", "Candle", "");
                if (string.IsNullOrEmpty(iniContent))
                {
                    iniContent = defaultContent;
                }
                if (!string.IsNullOrEmpty(iniContent))
                {
                    var names = iniContent;
                    // Spaces are removed and the value is split on commas, and empty pieces are
                    // skipped. For example, "X, Y,,Z" yields {X, Y, Z} and sets has_candle. The
                    // CandleCFQSet key is held back and only recorded in has_cfq.
                    names = names.Replace(" ", "");
                    string[] strValues = names.Split(',');
                    candleindicator = new HashSet<string>();
                    foreach (var value in strValues)
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            if (value.Equals(Weldalio.Sdk.indictorskeys.CandleCFQSet))
                            {
                                has_cfq = true;
                            }
                            else
                            {
                                candleindicator.Add(value);
                                has_candle = true;
                            }
                        }
                    }
                    // The CFQ key is added back only when at least one other indicator was read.
                    // The non-short-circuit & gives the same result as && for these two bools.
                    if (has_candle & has_cfq)
                    {
                        candleindicator.Add(Weldalio.Sdk.indictorskeys.CandleCFQSet);
                    }



                }
            }
            // This runs when the file is missing, the value is empty, or the only entry read was
            // the CFQ key. In those cases the full built-in list replaces any set created above.
            if (has_candle.Equals(false))
            {
                candleindicator = new HashSet<string> { Weldalio.Sdk.indictorskeys.CandlePack, Weldalio.Sdk.indictorskeys.CandleCFQSet, Weldalio.Sdk.indictorskeys.candle_volume_pack, Weldalio.Sdk.indictorskeys.candle_amount_pack, Weldalio.Sdk.indictorskeys.CandleMaPack,
                                                      Weldalio.Sdk.indictorskeys.CandleMacdPack,Weldalio.Sdk.indictorskeys.CandleKdjPack,"主力净额",Weldalio.Sdk.indictorskeys.CandleBollPack,
                                                      Weldalio.Sdk.indictorskeys.Candle9ZhuanPack,Weldalio.Sdk.indictorskeys.CandleWuXianPu,Weldalio.Sdk.indictorskeys.CandleBbiPack,
                                                      Weldalio.Sdk.indictorskeys.CandleDkxPack,Weldalio.Sdk.indictorskeys.CandleFundBarginHuntingPack,
                                                      Weldalio.Sdk.indictorskeys.CandleCapitalWarehousePack,Weldalio.Sdk.indictorskeys.CandleLgtMoneyPack,
                                                      Weldalio.Sdk.indictorskeys.CandleLgtPositionPack,"融资融券","ARBR","BBI","DPO","MTM","TRIX","新DMA",
                                                      Weldalio.Sdk.indictorskeys.CandleMainPack,Weldalio.Sdk.indictorskeys.CandleRsiPack,Weldalio.Sdk.indictorskeys.CandleBiasPack,
                                                      Weldalio.Sdk.indictorskeys.CandleExpmaPack,Weldalio.Sdk.indictorskeys.CandleWrPack,Weldalio.Sdk.indictorskeys.CandleAsiPack,
                                                      Weldalio.Sdk.indictorskeys.CandleVrPack,Weldalio.Sdk.indictorskeys.CandleCciPack,Weldalio.Sdk.indictorskeys.CandleEnePack,
                                                      Weldalio.Sdk.indictorskeys.CandleDmiPack,"DMA","SAR", Weldalio.Sdk.indictorskeys.CandleOBV_Pack
                                                    };
            }


            // The indexer assignment replaces any set already registered under this page_name.
            Weldalio.Sdk.system_variable_instance.instance.DicPageNameToIndicator[page_name] = candleindicator;

            var chartGroup = MakeChartContainer();
            Weldalio.Common.DrawLineTools_instance.instance.AddChartGroupToPageName(page_name, chartGroup);
            return chartGroup;
        }


        /// <summary>
        /// Builds right_container's two tabs: a detail tab with the bid-ask board over the trading
        /// history, and a chips tab. The chips tab is wired to the chart's chip button and to its
        /// candle notification.
        /// </summary>
        Weldalio.Sdk.ModuleModel.WidgetContainer MakeRightBottomWidget()
        {
            this.transaction_history_nav = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.NewTradingHistory);
            transaction_history_nav.Loaded += AddDefaultSecurity;
            var stackPanel = new System.Windows.Controls.DockPanel();
            this.bid_ask_board = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.NewBidAskBoard);
            (this.bid_ask_board as Weldalio.Sdk.ModuleModel.ISetFields).SetFields("level2");
            this.bid_ask_board.Loaded += AddDefaultSecurity;
            bid_ask_board.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
            (this.bid_ask_board as Weldalio.Sdk.ModuleModel.ISecuritySettable).security = this.security;
            transaction_history_nav.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
            transaction_history_nav.BorderThickness = new System.Windows.Thickness(0, 0, 0, 0);
            (transaction_history_nav as Weldalio.Sdk.ModuleModel.ISecuritySettable).security = this.security;
            stackPanel.AddChild(this.bid_ask_board, System.Windows.Controls.Dock.Top);
            stackPanel.AddChild(this.transaction_history_nav, System.Windows.Controls.Dock.Top);
            // Must run before the chips tab is added below, because that line reads
            // ChipsDistribution_Widget.
            this.create_chipstribution();
            var tab = right_container.AddWidget_Animation(stackPanel, "Common.Brief", "明细");

            ChipsItem = right_container.AddWidget_Animation(ChipsDistribution_Widget, "Product.Jeton", "筹码");
            // The chips tab stays collapsed until the chart raises QuotationCandleNotify with
            // true.
            ChipsItem.Visibility = System.Windows.Visibility.Collapsed;
            right_container.SelectedIndex = 0;
            // Selecting the chips tab immediately sends the selection back to the detail tab, so
            // the chips tab never stays selected. Its mouse-down handler below is what takes
            // effect.
            right_container.SelectionChanged += (sender, e) =>
            {
                if (ChipsItem.IsSelected)
                {
                    tab.IsSelected = true;
                }
            };
            // A press on the chips tab raises a Click on the chart's chipButton, which hands the
            // chips action to the chart.
            ChipsItem.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                (ChartGridModule as Weldalio.Sdk.IQuotationChartSet).chipButton.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            };
            (ChartGridModule as Weldalio.Sdk.IQuotationEvent).QuotationCandleNotify += (sender, e) =>
              {
                  var chartset = ChartGridModule as Weldalio.Sdk.IQuotationChartSet;
                  if (e.NewValue.Equals(false))
                  {
                      ChipsItem.Visibility = System.Windows.Visibility.Collapsed;
                      right_container.SelectedIndex = 0;
                      chartset.chipButton.Visibility = System.Windows.Visibility.Collapsed;
                  }
                  else
                  {
                      ChipsItem.Visibility = System.Windows.Visibility.Visible;
                      chartset.chipButton.Visibility = System.Windows.Visibility.Visible;

                  }
              };
            return this.right_container;
        }
        /// <summary>
        /// Tab items assigned in MakeBottomContainer. The handlers compare them against the current
        /// selection.
        /// </summary>
        System.Windows.Controls.TabItem info_tag, bid_ask_rank_tag, info_industry_tag, info_YanBao, relative_quotation_tag;
        /// <summary>
        /// Page for the relative-quotation tab. It is created on the first press of that tab and is
        /// null until then.
        /// </summary>
        releted_page stub_relative_label;
        Weldalio.Sdk.ModuleModel.WidgetContainer tape_panel, tape_panel_cdr;
        /// <summary>
        /// Shows the content widgets of the selected bottom tab and collapses those of the info,
        /// relative and AI tabs when they are not selected. It then reports mouse-driven tab
        /// changes with their header text, and sets the chart's focus-return flag unless the AI tab
        /// is showing its page.
        /// </summary>
        void OnAppendixTtabSSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (info_tag != null && info_tag.IsSelected)
            {
                if (info_box != null)
                {
                    info_box.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                if (info_box != null)
                {
                    info_box.Visibility = System.Windows.Visibility.Collapsed;
                }
            }

            // Both lists of the relative page follow that tab's selection, so they are only
            // visible while it is selected.
            if (this.relative_quotation_tag != null && this.relative_quotation_tag.IsSelected)
            {

                if (this.stub_relative_label != null)
                {
                    this.stub_relative_label.block_list.Visibility = System.Windows.Visibility.Visible;
                    this.stub_relative_label.stock_list.Visibility = System.Windows.Visibility.Visible;
                }

            }
            else
            {
                if (this.stub_relative_label != null)
                {
                    this.stub_relative_label.block_list.Visibility = System.Windows.Visibility.Collapsed;
                    this.stub_relative_label.stock_list.Visibility = System.Windows.Visibility.Collapsed;
                }

            }
            #region AI相似个股
             // The AI page and both of its lists are collapsed whenever another tab is selected.
             if (AI_similarity_tag != null && AI_similarity_tag.IsSelected)
            {

                if (this.aiSillarity != null)
                {
                    this.aiSillarity.stock_list.Visibility = System.Windows.Visibility.Visible;
                    this.aiSillarity.block_list.Visibility = System.Windows.Visibility.Visible;
                    this.aiSillarity.Visibility = System.Windows.Visibility.Visible;
                }

            }
            else
            {
                if (this.aiSillarity != null)
                {
                    this.aiSillarity.Visibility = System.Windows.Visibility.Collapsed;
                    this.aiSillarity.stock_list.Visibility = System.Windows.Visibility.Collapsed;
                    this.aiSillarity.block_list.Visibility = System.Windows.Visibility.Collapsed;
                }

            }
            #endregion
            // Any exception inside this block is caught and ignored, so it does not leave the
            // selection event.
            try
            {
                // SelectionChanged is a bubbling routed event, so lists inside tab content also
                // raise it. The e.Source check below limits the report to changes made on the tab
                // strip itself.
                if (sender is System.Windows.Controls.TabControl tabControl)
                {
                    var item = tabControl.SelectedItem as System.Windows.Controls.TabItem;
                    // IsMouseOver limits the report to selections the user made with the mouse on
                    // that tab. Only Border headers are read, using the text of their first
                    // TextBlock.
                    if (item?.Header != null && item.IsMouseOver && (item.Header is System.Windows.Controls.Border border) && (e.Source is System.Windows.Controls.TabControl))
                    {
                        var text = border.find_visual_children<System.Windows.Controls.TextBlock>().FirstOrDefault();
                        if (text != null)
                        {
                            Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(25063, Weldalio.Sdk.BratenorInputDevice.MouseButton, Weldalio.Sdk.BratenorUserInput.MouseClick, Weldalio.Sdk.BratenorBurying.BuryingData, text.Text);
                        }
                    }
                    // While the AI tab is selected with its page loaded, the method returns
                    // without setting the chart's focus-return flag.
                    if (this.AI_similarity_tag != null && this.AI_similarity_tag.IsSelected && this.aiSillarity != null)
                    {
                        return;
                    }
                    (ChartGridModule as Weldalio.Sdk.IQuotationChartSet).foucs_return_to_chart_group = true;
                }

            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// AI similarity page, created on the first press of its tab and given the current security
        /// at that point.
        /// </summary>
        AiSimilarityPage aiSillarity;
        System.Windows.Controls.TabItem AI_similarity_tag;
        /// <summary>
        /// Builds the bottom tab container, 179 pixels high, with a collapse button and restored
        /// state. The rank widget is created immediately. The info, research, industry, relative
        /// and AI tabs create their content on their first PreviewMouseDown, and every press calls
        /// set_tag_height.
        /// </summary>
        Weldalio.Sdk.ModuleModel.WidgetContainer MakeBottomContainer()
        {
            var appendix_tab = new Weldalio.Sdk.ModuleModel.WidgetContainer
            {
                Height = 179,
                TabItemMinWidth = 50,
                HeaderDefualtVisibility = System.Windows.Visibility.Visible,
                Margin = new System.Windows.Thickness(0, -1, 0, 0)//减1个像素，让看得更顺眼
            };
            // The collapse behavior and the saved state are applied before any tabs are added.
            appendix_tab.AddCollapseBottomBehavor();//生成折叠按钮
            SetBottomContainerState(appendix_tab);
            appendix_tab.SizeChanged += BottomBehavorSizeChanged;
            //根据条件增加研报等Tag
            var rank = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.Rank);
            rank.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
            rank.Loaded += this.AddDefaultSecurity;
            // The queue tab is the only bottom tab whose content exists from the start.
            this.bid_ask_rank_tag = TabItemHelp.MakeTemp("Product.Queue", rank, appendix_tab);
            appendix_tab.AddItem(this.bid_ask_rank_tag);
            this.info_tag = TabItemHelp.MakeTemp("Product.Info", null, appendix_tab);
            appendix_tab.AddItem(this.info_tag);

            this.info_YanBao = TabItemHelp.MakeTemp("Product.YanBao", null, appendix_tab);
            info_YanBao.Name = "研报";
            // The research tab is added only when GetSpecialConfig returns true. Its mouse
            // handlers are wired either way.
            if (Weldalio.Sdk.Helpers.GetSpecialConfig(Weldalio.Sdk.Functions.研报, true))
            {
                appendix_tab.AddItem(info_YanBao);
            }

            this.info_industry_tag = TabItemHelp.MakeTemp("Product.InfoIndustry", null, appendix_tab);
            info_industry_tag.Name = "行业资讯";
            appendix_tab.AddItem(info_industry_tag);

            this.relative_quotation_tag = TabItemHelp.MakeTemp("Product.RelativeQuotation", null, appendix_tab);
            relative_quotation_tag.Name = "关联报价";
            relative_quotation_tag.IsTabStop = false;
            appendix_tab.AddItem(relative_quotation_tag);

            // The header is a Label bound to resources, so its text and tooltip follow the
            // "Product.AISimilarity" resource entries.
            this.AI_similarity_tag = TabItemHelp.MakeTemp("Product.AISimilarity", null, appendix_tab);
            var tabAIHeader = new System.Windows.Controls.Label();
            this.AI_similarity_tag.Header = tabAIHeader;
            tabAIHeader.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, "Product.AISimilarity");
            tabAIHeader.SetResourceReference(System.Windows.Controls.Control.ToolTipProperty, "Product.AISimilarity.ToolTip");
            this.AI_similarity_tag.Name = "相似个股";
            appendix_tab.AddItem(AI_similarity_tag);
            // PreviewMouseDown tunnels before the tab becomes selected, so the content exists by
            // the time SelectionChanged makes it visible.
            AI_similarity_tag.PreviewMouseDown += (sender, e) =>
            {
                if (aiSillarity == null)
                {
                    aiSillarity = new AiSimilarityPage();
                    aiSillarity.Set_Security(this.security);
                    this.AI_similarity_tag.Content = aiSillarity;
                }
                this.set_tag_height(appendix_tab);
            };
            bid_ask_rank_tag.PreviewMouseDown += (sender, e) =>
            {
                this.set_tag_height(appendix_tab);
            };
            info_tag.PreviewMouseDown += (sender, e) =>
            {
                // The null Content check means a repeated press reuses the widget that was built
                // the first time.
                if (info_tag.Content == null)
                {
                    info_box = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.NewsBox);
                    info_box.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
                    info_box.IsChildWidget = true;
                    (info_box as Weldalio.Sdk.ModuleModel.ISecuritySettable).security = this.security;
                    info_tag.Content = info_box;
                }
                this.set_tag_height(appendix_tab);
            };
            this.info_YanBao.PreviewMouseDown += (sender, e) =>
            {
                if (info_YanBao.Content == null)
                {
                    var yanbao_box = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.ResearchReport);
                    yanbao_box.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
                    yanbao_box.IsChildWidget = true;
                    (yanbao_box as Weldalio.Sdk.ModuleModel.ISecuritySettable).security = this.security;
                    info_YanBao.Content = yanbao_box;
                }
                this.set_tag_height(appendix_tab);
            };
            info_industry_tag.PreviewMouseDown += (sender, e) =>
            {
                if (info_industry_tag.Content == null)
                {
                    var lastest_industry = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.NewsBox);
                    (lastest_industry as Weldalio.Sdk.ModuleModel.IInfoTypeSettable).is_industry_news_box = true;
                    lastest_industry.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
                    lastest_industry.IsChildWidget = true;
                    (lastest_industry as Weldalio.Sdk.ModuleModel.ISecuritySettable).security = this.security;
                    info_industry_tag.Content = lastest_industry;
                }
                this.set_tag_height(appendix_tab);
            };
            this.relative_quotation_tag.PreviewMouseDown += (sender, e) =>
            {
                if (relative_quotation_tag.Content == null)
                {
                    // Both lists of the relative page are set to mini_stock_gale before the page
                    // is shown.
                    this.stub_relative_label = new releted_page();
                    (this.stub_relative_label.stock_list as Weldalio.Sdk.ModuleModel.IFunctionSettable).weldalio_func = Weldalio.Sdk.ModuleModel.weldalio_function.mini_stock_gale;
                    (this.stub_relative_label.block_list as Weldalio.Sdk.ModuleModel.IFunctionSettable).weldalio_func = Weldalio.Sdk.ModuleModel.weldalio_function.mini_stock_gale;
                    this.stub_relative_label.security = this.security;
                    relative_quotation_tag.Content = stub_relative_label;
                }
                this.set_tag_height(appendix_tab);
            };

            // The bubbling MouseDown calls set_tag_height a second time for the research and queue
            // tabs.
            this.info_YanBao.MouseDown += (s, e) =>
            {
                this.set_tag_height(appendix_tab);
            };
            bid_ask_rank_tag.MouseDown += (s, e) =>
            {
                this.set_tag_height(appendix_tab);
            };
            appendix_tab.SelectionChanged += OnAppendixTtabSSelectionChanged;
            // When the research, industry and relative tabs are all collapsed and the last
            // accepted security is a bond or fund market, a click focuses the info tab and makes
            // it and its widget visible.
            appendix_tab.MouseLeftButtonDown += ((s, e) =>
            {
                if (info_YanBao.Visibility == System.Windows.Visibility.Collapsed && info_industry_tag.Visibility == System.Windows.Visibility.Collapsed && relative_quotation_tag.Visibility == System.Windows.Visibility.Collapsed)
                {
                    if ( pre_args.new_security.Market.IsOneofBonds() ||  pre_args.new_security.Market.IsOneOfFund())
                    {
                        info_tag.Focus();
                        info_tag.Visibility = System.Windows.Visibility.Visible;
                        if (info_tag.Content is Weldalio.Sdk.ModuleModel.Widget info_widget)
                        {
                            info_widget.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
            });
            // On load, the news widget is shown if it exists; otherwise tab_index is reset to 0.
            // The optional tabs are then shown or hidden by the current security's market.
            appendix_tab.Loaded += (sender, e) =>
            {
                if (info_box != null)
                {
                    info_box.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    tab_index = 0;
                }
                if (this.security.Market.IsHideBottomPartialTag())
                {
                    info_YanBao.Visibility = System.Windows.Visibility.Collapsed;
                    info_industry_tag.Visibility = System.Windows.Visibility.Collapsed;
                    relative_quotation_tag.Visibility = System.Windows.Visibility.Collapsed;
                    AI_similarity_tag.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    info_YanBao.Visibility = System.Windows.Visibility.Visible;
                    info_industry_tag.Visibility = System.Windows.Visibility.Visible;
                    relative_quotation_tag.Visibility = System.Windows.Visibility.Visible;
                    AI_similarity_tag.Visibility = System.Windows.Visibility.Visible;
                }
            };
            // Once the height change takes BottomContainer.Height below 30, the news widget and
            // the relative lists are collapsed.
            appendix_tab.SizeChanged += (sender2, e2) =>
            {
                if (BottomContainer.Height < 30 && e2.HeightChanged)
                {
                    if (info_box != null)
                    {
                        info_box.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    if (stub_relative_label != null)
                    {
                        this.stub_relative_label.block_list.Visibility = System.Windows.Visibility.Collapsed;
                        this.stub_relative_label.stock_list.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
            ;
            // Showing the relative tab also shows its page. Hiding it resets tab_index to 0.
            this.relative_quotation_tag.IsVisibleChanged += (sender, e) =>
            {

                if ((bool)e.NewValue)
                {
                    if (stub_relative_label != null)
                    {
                        stub_relative_label.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else
                {
                    tab_index = 0;
                }
            };
            return appendix_tab;
        }
        static double label_height = 20;
        /// <summary>
        /// Builds a label holding a DockPanel with the given text on the left and an icon carrying
        /// a fixed tooltip on the right. Because a DockPanel fills its last child by default, the
        /// icon label takes the remaining width.
        /// </summary>
        System.Windows.Controls.Label MakeAiSimilartyTips(string text, string refrence)
        {
            var label = new System.Windows.Controls.Label
            {
                Padding = new System.Windows.Thickness(5, 0, 5, 0)
            };
            var valueLabel = new System.Windows.Controls.Label
            {
                Padding = Weldalio.Sdk.ThickNessHelper.zero,
                Content = text,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            var icon = new Weldalio.UI.Controls.WeldalioIcon(refrence) { SizePattern = Weldalio.UI.Controls.IconSizePattern.Middle };
            var statusLabel = new System.Windows.Controls.Label
            {
                Content = icon,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };

            statusLabel.ToolTip = "AI关联度指标依据个股历史走势和\r\n所属板块,基于同花顺人工智能计算\r\n出与当前个股走势相似度高于50%\r\n的股票。有助于快速寻找同热点的\r\n领涨标的股,也可参照相关走势辅\r\n助交易决策。";
            var dp = new System.Windows.Controls.DockPanel();

            dp.Children.Add(valueLabel);
            dp.Children.Add(statusLabel);
            System.Windows.Controls.DockPanel.SetDock(valueLabel, System.Windows.Controls.Dock.Left);
            System.Windows.Controls.DockPanel.SetDock(statusLabel, System.Windows.Controls.Dock.Right);
            label.Content = dp;
            return label;
        }
        public Weldalio.Sdk.ModuleModel.ISecurityCastable default_castor { get; set; }
        /// <summary>
        /// Tab items returned when the gene and capital tabs are added in
        /// MakeGrid2RightBottomWidget.
        /// </summary>
        System.Windows.Controls.TabItem gene_tag, capital_tag;
        /// <summary>
        /// Builds the tab container under the status board with trading-details, capital, finance
        /// and gene tabs. It requires transaction_history_nav to exist already.
        /// </summary>
        Weldalio.Sdk.ModuleModel.WidgetContainer MakeGrid2RightBottomWidget()
        {
            var bottomContainer = new Weldalio.Sdk.ModuleModel.WidgetContainer
            {
                TabStripPlacement = System.Windows.Controls.Dock.Bottom,
                TabItemMinWidth = 50,
                HeaderDefualtVisibility = System.Windows.Visibility.Visible,
            };
            var tape_history = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.NewTradingDetails);
            tape_history.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
            (transaction_history_nav as Weldalio.Sdk.IFriendWidget).FriendWidget = tape_history;
            tape_history.Loaded += AddDefaultSecurity;
            var capital_summary_General = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.CapitalFlow);
            capital_summary_General.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
            capital_summary_General.Loaded += AddDefaultSecurity;

            var finance_page = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.FinancePage);
            finance_page.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
            finance_page.Loaded += AddDefaultSecurity;

            var gene_general = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.LimitupGene);
            gene_general.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;

            
            bottomContainer.AddWidget_Animation(tape_history, "Product.Buttom.TradingDetails", "逐细");
            capital_tag = bottomContainer.AddWidget_Animation(capital_summary_General, "Product.Buttom.Money", "资金");
            bottomContainer.AddWidget_Animation(finance_page,"Product.Buttom.Finance", "财务");
            gene_tag = bottomContainer.AddWidget_Animation(gene_general, "Product.Buttom.Gene", "股性");
            // This subscription is made before LoadItems puts the container into the page, so it
            // still catches the widget's first Loaded event.
            gene_general.Loaded += AddDefaultSecurity;
            return bottomContainer;
        }
        /// <summary>
        /// Creates the right-panel toggle. Its icon pair is ordered by the saved collapse state.
        /// Each click flips the panel's Visibility, saves the new state and sets the column width.
        /// </summary>
        public override System.Windows.Controls.Label MakeControlButton_RightPanel()
        {
            System.Windows.Controls.Label button;
            var layoutvalue = Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "collapsed_button");
            if (layoutvalue.Contains("quotation_page_right_button"))//右侧切换按钮状态保存
            {
                button = Weldalio.UI.Controls.WeldalioIcon.MakeBoolStatusLabel("DrawingGroup.LeftPanel",
                                "DrawingGroup.RightPanel");
            }
            else
            {
                button = Weldalio.UI.Controls.WeldalioIcon.MakeBoolStatusLabel("DrawingGroup.RightPanel",
                                "DrawingGroup.LeftPanel");
            }
            // The saved state is written before Visibility changes, so anything that reads the
            // state in response to the visibility change sees the new value.
            button.MouseLeftButtonDown += (sender2, e2) =>
            {
                this.NotifyRightButtonChanged();
                if (this.right_layouter.Visibility == System.Windows.Visibility.Visible)//右侧切换按钮状态保存
                {
                    Weldalio.Sdk.personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/collapsed_button", "quotation_page_right_button", "true");
                    this.right_layouter.Visibility = System.Windows.Visibility.Collapsed;
                    // Collapsing sets the column to 0 star width with no minimum. Expanding
                    // restores watch_part_width in pixels with a 400-pixel minimum.
                    middle_right_layouter.ActualGrid.ColumnDefinitions.Last().Width = new System.Windows.GridLength(0, System.Windows.GridUnitType.Star);
                    middle_right_layouter.ActualGrid.ColumnDefinitions.Last().MinWidth = 0;
                }
                else
                {
                    Weldalio.Sdk.personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/collapsed_button", "quotation_page_right_button", "false");
                    this.right_layouter.Visibility = System.Windows.Visibility.Visible;
                    middle_right_layouter.ActualGrid.ColumnDefinitions.Last().Width = new System.Windows.GridLength(watch_part_width, System.Windows.GridUnitType.Pixel);
                    middle_right_layouter.ActualGrid.ColumnDefinitions.Last().MinWidth = 400;
                }
           
            };
            button.Name = "ShowHideRight";
            return button;
        }
        Weldalio.Sdk.ModuleModel.Widget ChipsDistribution_Widget;
        System.Windows.Controls.TabItem ChipsItem;
        /// <summary>
        /// Creates the chips widget. Stretch alignment is applied only when the widget exists and
        /// implements i_jeton_control_setable. In the other cases the field still holds whatever
        /// CreateWidget returned.
        /// </summary>
        void create_chipstribution()
        {
            ChipsDistribution_Widget = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.ChipsDistribution);
            if (ChipsDistribution_Widget == null || (!(ChipsDistribution_Widget is Weldalio.Sdk.i_jeton_control_setable)))
            {
                return;
            }
            ChipsDistribution_Widget.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        }
        Weldalio.Sdk.ModuleModel.Widget brief_board;
        /// <summary>
        /// Creates the watch widget shown above the lower-right tabs. Its one-pixel bottom border
        /// separates it from those tabs.
        /// </summary>
        Weldalio.Sdk.ModuleModel.Widget MakeStatusBoard()
        {
            this.brief_board = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.NewWatchWidget);
            this.brief_board.Loaded += AddDefaultSecurity;
            brief_board.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
            brief_board.BorderThickness = new System.Windows.Thickness(0, 0, 0, 1);
            return this.brief_board;
        }
        /// <summary>
        /// When the sender becomes visible, the page's current _security is pushed into every chart
        /// in its Charts collection.
        /// </summary>
        private void Control_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue.Equals(true))
            {
                foreach (GalvoLin.Abstractions.Chart chart in (sender as Weldalio.Sdk.IDataAnalysisConfigurable).Charts)
                {
                    (chart as Weldalio.Sdk.ModuleModel.ISecuritySettable).security = this._security;
                }
            }
        }

        /// <summary>
        /// Calls Resize(1, 1) on the sender on each size change.
        /// </summary>
        private void Level2ChinaMarketStockSubPage_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            (sender as Weldalio.Sdk.IDataAnalysisConfigurable).Resize(1, 1);
        }
        /// <summary>
        /// Assigning null leaves the page unchanged. A non-null value goes to the base setter, and
        /// the getter returns _security.
        /// </summary>
        public override Weldalio.Core.Security security
        {
            get
            {
                return this._security;
            }
            set
            {
                if (value != null)
                {

                    base.security = value;

                }

            }
        }
        /// <summary>
        /// Uses the second comma-separated part as the industry name when there are at least three
        /// parts, and the whole text otherwise. For example, "a,ABCDEFGH,c" becomes the header
        /// "行业资讯[ABCDEF]". Only the first matching tab is changed.
        /// </summary>
        public void DoReplyIndustryTab(string industy)
        {

            string[] strblocks = industy.Split(',');

            if (strblocks.Length >= 3)
            {
                industy = strblocks[1];
            }
            foreach (var item in BottomContainer.Items)
            {
                var tab = item as System.Windows.Controls.TabItem;
                string _headstr = "";
                // A string header uses ToString. A Border header uses the text of its first
                // TextBlock.
                if (!(tab.Header is System.Windows.Controls.Border))
                {
                    _headstr = tab.Header.ToString();
                }
                else
                {
                    _headstr = (tab.Header as System.Windows.Controls.Border).find_visual_children<System.Windows.Controls.TextBlock>().FirstOrDefault()?.Text ?? "";
                }
                if (_headstr.Contains("行业资讯"))
                {
                    if (!string.IsNullOrEmpty(industy))
                    {
                        // Names longer than 6 characters are cut to their first 6, so "Banking"
                        // becomes "Bankin".
                        if (industy.Length > 6)
                        {
                            industy = industy.Substring(0, 6);
                        }
                        tab.Header = "行业资讯[" + industy + "]";
                    }
                    else
                    {
                        tab.Header = "行业资讯";
                    }
                    break;
                }
           
            }
        }

    
        /// <summary>
        /// 改股
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public async void handled_keyboard_event(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // A null or bad security stops the method before pre_args is replaced.
            var new_security = (e.Parameter as Weldalio.Sdk.KeyboardElfResultCastArgs).new_security;

            if (Weldalio.Core.Security.IsNullOrBad(new_security))
            {
                return;
            }
            this.pre_args = e.Parameter as Weldalio.Sdk.KeyboardElfResultCastArgs;
            // A security different from the current one gets a full switch. A repeat of the
            // current security only gets the page-jump handling in the else branch.
            if (!this._security.Equals(new_security))//外界搜索，排除自己回报的情况
            {
                this.security = new_security;
                // For the four listed sources, a page that is not visible switches its chart to
                // the "TREND" page.
                if (pre_args.from_type == Weldalio.Sdk.where_from_type.搜索面板||
                    pre_args.from_type == Weldalio.Sdk.where_from_type.导航面板||
                    pre_args.from_type == Weldalio.Sdk.where_from_type.左侧面板||
                    pre_args.from_type == Weldalio.Sdk.where_from_type.跳转股票页面)
                {
                    if (!this.IsVisible)
                    {
                        (ChartGridModule as Weldalio.Sdk.IQuotationChartSet).change_page("TREND");
                    }
                }

                // The warning service and the chips widget follow the new security directly.
                Weldalio.Sdk.StockWarn.GetInstance.security = new_security;
                if (ChipsDistribution_Widget != null)
                {
                    (ChipsDistribution_Widget as Weldalio.Sdk.ModuleModel.ISecuritySettable).security = new_security;
                }
                // Scans the bottom tabs for the one whose header text contains "行业资讯".
                foreach (var item in BottomContainer.Items)
                {
                    var tab = item as System.Windows.Controls.TabItem;
                    if (tab.Header != null)
                    {
                        string _headstr = "";
                        if (!(tab.Header is System.Windows.Controls.Border))
                        {
                            _headstr = tab.Header.ToString();
                        }
                        else
                        {
                            _headstr = (tab.Header as System.Windows.Controls.Border).find_visual_children<System.Windows.Controls.TextBlock>().FirstOrDefault()?.Text ?? "";
                        }
                        if (_headstr.Contains("行业资讯"))
                        {

                            bool is_cdr;
                            // Securities in the four listed markets get an industry-name request.
                            // Securities in all other markets have the header reset.
                            bool is_shanghai = new_security.Market.IsOneOf(
                                  Weldalio.Core.Markets.ShanghaiStockA,
                                  Weldalio.Core.Markets.ShenzhenStockA,
                                  Weldalio.Core.Markets.ShanghaiRisk,
                                  Weldalio.Core.Markets.QuitArrange);
                            if (!is_shanghai)
                            {
                                is_cdr = new_security.Market.IsOneOf(
                                                   Weldalio.Core.Markets.ShanghaiCDR, Weldalio.Core.Markets.ShenzhenCDR);
                                // A CDR security keeps the tab's selection. Other unlisted markets
                                // deselect it.
                                if (!is_cdr) { tab.IsSelected = false; }
                                tab.Header = "行业资讯";
                            }
                            else
                            {
                                var response = await Weldalio.Core.DataCenterExtension.RequestIndustryNameV2(
                                    Weldalio.Sdk.NewProtocol.DataCenter, new List<Weldalio.Core.Security> { new_security });
                                // If another change replaced _security while the request was
                                // pending, this call stops here. That leaves the later call to
                                // handle the tabs and visibility, instead of applying a stale
                                // reply.
                                if (!this._security.Equals(new_security))
                                {
                                    return;
                                }
                                // An empty reply resets the industry tab header to the plain name.
                                if (string.IsNullOrEmpty(response.AsString()))
                                {
                                    tab.Header = "行业资讯";
                                    break;
                                }
                                // A non-empty reply goes to DoReplyIndustryTab, which finds the
                                // same tab again and writes the name into its header.
                                DoReplyIndustryTab(response.AsString());
                            }
                        }
                    }
                }
               
                // For markets that hide the optional tabs, only the info and queue tabs stay
                // visible. If a tab that is now hidden was selected, the queue tab is selected and
                // focused instead.
                if (new_security.Market.IsHideBottomPartialTag())
                {
                    info_YanBao.Visibility = System.Windows.Visibility.Collapsed;
                    info_industry_tag.Visibility = System.Windows.Visibility.Collapsed;
                    relative_quotation_tag.Visibility = System.Windows.Visibility.Collapsed;
                    if (this.stub_relative_label != null)
                    {
                        this.stub_relative_label.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    info_tag.Visibility = System.Windows.Visibility.Visible;
                    AI_similarity_tag.Visibility = System.Windows.Visibility.Collapsed;

                    this.bid_ask_rank_tag.Visibility = System.Windows.Visibility.Visible;
                    if (info_YanBao.IsSelected || AI_similarity_tag.IsSelected || info_industry_tag.IsSelected||relative_quotation_tag.IsSelected)
                    {
                        bid_ask_rank_tag.IsSelected = true;
                        bid_ask_rank_tag.Focus();
                    }
                }
                else
                {
                    // All other markets show every optional tab again.
                    info_YanBao.Visibility = System.Windows.Visibility.Visible;
                    info_industry_tag.Visibility = System.Windows.Visibility.Visible;
                    relative_quotation_tag.Visibility = System.Windows.Visibility.Visible;
                    info_tag.Visibility = System.Windows.Visibility.Visible;
                    AI_similarity_tag.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else//自己回报的改股，仅处理同页跳转的问题
            {
                if (pre_args.from_type == Weldalio.Sdk.where_from_type.搜索面板 ||
                    pre_args.from_type == Weldalio.Sdk.where_from_type.导航面板 ||
                    pre_args.from_type == Weldalio.Sdk.where_from_type.左侧面板 ||
                    pre_args.from_type == Weldalio.Sdk.where_from_type.跳转股票页面)
                {
                    if (!this.IsVisible)
                    {
                        (ChartGridModule as Weldalio.Sdk.IQuotationChartSet).change_page("TREND");
                    }
                }
            }
            // After either branch, if no tab is selected or the selected tab is hidden, the first
            // tab with IsVisible true is selected. If none is, index 0 is selected. For example, a
            // hidden AI selection moves to the queue tab.
            if (BottomContainer.SelectedIndex < 0 || (BottomContainer.SelectedItem as System.Windows.Controls.TabItem).Visibility != System.Windows.Visibility.Visible)
            {
                foreach (System.Windows.Controls.TabItem nextitem in BottomContainer.Items.Cast<System.Windows.Controls.TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    nextitem.IsSelected = true;
                    break;
                }
                if (BottomContainer.SelectedIndex < 0)
                {
                    BottomContainer.SelectedIndex = 0;
                }
            }
            // When the container reports its tab content as not visible and its Height is exactly
            // 26.0, selection is cleared so that no tab appears selected.
            if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26.0d)
            {
                BottomContainer.SelectedIndex = -1;
            }
        }
    }
}
