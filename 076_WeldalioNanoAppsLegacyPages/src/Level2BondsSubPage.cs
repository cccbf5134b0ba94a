/*
 * Builds a level-2 quotation page for bonds. The left side has a chart over a tab strip with
 * bid/ask queue and news tabs. The right side is a resizable panel: a header with extra tags on
 * top, and below it two columns, one with a bid-ask board and transaction history, the other with
 * key statistics and trading details. The panel width lives in watch_part_width. The constructor
 * loads it from personal_center, SizeChanged updates and stores it, and IsVisibleChanged reapplies
 * it or collapses the column. handled_keyboard_event picks the statistics field layout with
 * IsAnyKZZSecurity and does a full page change only when the security differs from the last one.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.StockWarn;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrawLineTools_instance = Weldalio.Common.DrawLineTools_instance;

namespace Weldalio.NanoApps.LegacyPages
{
    public class Level2BondsSubPage : QuotationSubPage, ISubPageHandlers
    {
        /// <summary>
        /// The root layout, whose last column is the right panel; the size and visibility handlers
        /// set that column's width.
        /// </summary>
        FuturesLayout middle_right_layouter;

        FuturesLayout right_right_left;
        FuturesLayout right_right_right;
        FuturesLayout Left_HeadLayouter_part;
        /// <summary>
        /// Top cell of the right panel, assigned once in the constructor; SizeChanged rewrites its
        /// two column widths.
        /// </summary>
        readonly FuturesLayout RightLayouterChild0;
        Widget bid_ask_board;
        Widget transaction_history_nav;
        TabItem bid_ask_rank_tag;
        Widget brief_board;
        /// <summary>
        /// Default right panel width in pixels, kept unless a stored value replaces it.
        /// </summary>
        int watch_part_width = 504;
        KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();
        /// <summary>
        /// Starts as BadSecurity, a value that the IsNullOrBad check in handled_keyboard_event
        /// turns away.
        /// </summary>
        Security oldSecurity = Security.BadSecurity;

        public Level2BondsSubPage(string Key)
        {
            page_name = Key;
            middle_right_layouter = MakeRootLayouter();
            {
                // The enabled splitter lets the user drag the right panel's width, which
                // Right_layouter_SizeChanged then records.
                middle_right_layouter.Splitter.IsEnabled = true;
                middle_right_layouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
                var left_layouter = middle_right_layouter.ChildCell_0;
                right_layouter = middle_right_layouter.ChildCell_1;
                right_layouter.SizeChanged += Right_layouter_SizeChanged;
                {
                    left_layouter.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);
                    // The right panel column is limited to 0–800 pixels here;
                    // Right_layouter_IsVisibleChanged raises the minimum to 400 while the panel is
                    // shown.
                    middle_right_layouter.ColumnDefinitions.Last().MaxWidth = 800.0;
                    middle_right_layouter.ColumnDefinitions.Last().MinWidth = 0.0;
                    var up_layouter = left_layouter.ChildCell_0;
                    bottom_layouter = left_layouter.ChildCell_1;
                    up_layouter.SetContent(MakeChartgroup());
                    BottomContainer = MakeBottomContainer();
                    bottom_layouter.SetContent(BottomContainer);
                }

                string layoutWidthValue = personal_center.instance.GetLayoutValue(page_name, "level2_right_layout_width");
                // Empty, whitespace or "bad_value" strings skip parsing and keep 504; any other
                // string that does not parse makes int.TryParse write 0 into watch_part_width.
                if (!string.IsNullOrEmpty(layoutWidthValue) && !string.IsNullOrWhiteSpace(layoutWidthValue) && !layoutWidthValue.Equals("bad_value"))
                {
                    int.TryParse(layoutWidthValue, out watch_part_width);
                }
                right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));

                RightLayouterChild0 = right_layouter.ChildCell_0;
                FuturesLayout RightLayouter_Right_part = right_layouter.ChildCell_1;
                // SizeChanged later gives the first column the whole panel width and sets the Auto
                // column to 0.
                RightLayouterChild0.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
                // Two equal star columns, each held to 200–400 pixels; since the panel is capped
                // at 800, an even split never exceeds 400 per column, and a 504-pixel panel gives
                // 252 each.
                RightLayouter_Right_part.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), new GridLength(100, GridUnitType.Star));
                RightLayouter_Right_part.ColumnDefinitions.First().MinWidth = 200;
                RightLayouter_Right_part.ColumnDefinitions.First().MaxWidth = 400;
                RightLayouter_Right_part.ColumnDefinitions.Last().MinWidth = 200;
                RightLayouter_Right_part.ColumnDefinitions.Last().MaxWidth = 400;
                RightLayouter_Right_part.Splitter.IsEnabled = true;

                right_layouter.IsVisibleChanged += Right_layouter_IsVisibleChanged;
                Left_HeadLayouter_part = RightLayouterChild0.ChildCell_0;
                right_right_left = RightLayouter_Right_part.ChildCell_0;
                right_right_right = RightLayouter_Right_part.ChildCell_1;
                right_right_left.SetContent(MakeRightBottomWidget());
                right_right_right.SetContent(MakeGrid2RightBottomWidget());

                // Header and tag row are stacked in one panel; the tag border draws a one-pixel
                // top line, and its -1 bottom margin overlaps the edge below.
                DockPanel topheadpanel = new DockPanel();
                topheadpanel.AddChild(MakeHeader(page_name), Dock.Top);

                var border = new Border();
                border.Child = Makeothertags(page_name);
                border.BorderThickness = new Thickness(0, 1, 0, 0);
                border.Margin = new Thickness(0, 0, 0, -1);
                border.SetBorderBrushKey(BrushKeys.L2);



                topheadpanel.AddChild(border, Dock.Top);
                Left_HeadLayouter_part.SetContent(topheadpanel);

                // btn_lgt is placed in the tab strip's right-hand control area.
                BottomContainer.AddRightControl(btn_lgt);
                Child = middle_right_layouter;
            }

        }

        /// <summary>
        /// While hidden, the root's last column is forced to 0 and the splitter is disabled, and
        /// nothing is stored.
        /// </summary>
        private void Right_layouter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!right_layouter.IsVisible)
            {
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(0, GridUnitType.Pixel);
                middle_right_layouter.Splitter.IsEnabled = false;
                return;
            }

            // The top cell's first column takes the full new width, so the header row always spans
            // the panel.
            RightLayouterChild0.ColumnDefinitions.First().Width = new GridLength(e.NewSize.Width, GridUnitType.Pixel);
            RightLayouterChild0.ColumnDefinitions.Last().Width = new GridLength(0, GridUnitType.Pixel);
            // The width is truncated to an int, so 503.7 becomes 503 before it is applied as the
            // root's last column width in pixels.
            watch_part_width = (int)e.NewSize.Width;
            middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(watch_part_width, GridUnitType.Pixel);
            // The first layout pass comes with a zero PreviousSize, and skipping it stops the
            // initial size from overwriting the stored width.
            if (!e.PreviousSize.IsEmpty && e.PreviousSize.Width > 0)
            {
                // The key path is built from page_name and the width is saved as a decimal string.
                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state//" + page_name + "/level2_right_layout_width", $"{watch_part_width}", "right_layout");
            }
        }

        /// <summary>
        /// When the panel is shown, the column regains a 400 minimum and the splitter. A positive
        /// number stored under "//level2" replaces watch_part_width, so "620" gives 620. An empty
        /// or non-numeric value parses to 0 and keeps the current width. Widths under 400 are
        /// clamped up by MinWidth. When the panel is hidden, both the minimum and the width drop to
        /// 0.
        /// </summary>
        private void Right_layouter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                middle_right_layouter.ColumnDefinitions.Last().MinWidth = 400;
                middle_right_layouter.Splitter.IsEnabled = true;
                string val2 = personal_center.instance.GetValue("//level2");
                int val = -1;
                int.TryParse(val2, out val);
                watch_part_width = val > 0 ? val : watch_part_width;
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(this.watch_part_width, GridUnitType.Pixel);
            }
            else
            {
                middle_right_layouter.ColumnDefinitions.Last().MinWidth = 0;
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(0, GridUnitType.Pixel);
            }
            return;
        }

        Widget MakeChartgroup()
        {
            TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(page_name);
            var chart_container = MakeChartContainer();
            // The chart container is registered with DrawLineTools_instance under this page's
            // name.
            DrawLineTools_instance.instance.AddChartGroupToPageName(page_name, chart_container);
            return chart_container;
        }

        WidgetContainer MakeBottomContainer()
        {
            WidgetContainer appendix_tab = new WidgetContainer
            {
                Height = 179.0,
                TabItemMinWidth = 50,
                Margin = new Thickness(0, -1, 0, 0),
                HeaderDefualtVisibility = Visibility.Visible
            };

            AddCollapseBottomBehavor(appendix_tab);

            var grid = new Grid();
            // Only the sell board receives SetFields("sell"); both boards must implement
            // ISetFields wherever that cast is used.
            Widget bid_ask_rank_sell_board = ModuleHost.CreateWidget(WidgetKeys.BidAskRankBoard);
            bid_ask_rank_sell_board.CastGroup = WidgetGroups.InLayout;
            (bid_ask_rank_sell_board as ISetFields).SetFields("sell");
            // The right border separates the sell board in column 0 from the buy board in column
            // 1.
            bid_ask_rank_sell_board.BorderThickness = new Thickness(0, 0, 1, 0);
            bid_ask_rank_sell_board.SetBorderBrushKey(BrushKeys.L2);
            Helpers.LoopAction(1, () => grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Star) }));
            // Each column gets an equal 50-star weight, so the two boards share the width evenly.
            Helpers.LoopAction(2, () => grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50, GridUnitType.Star) }));
            grid.Children.Add(bid_ask_rank_sell_board);
            Widget bid_ask_rank_buy_board = ModuleHost.CreateWidget(WidgetKeys.BidAskRankBoard);
            bid_ask_rank_buy_board.CastGroup = WidgetGroups.InLayout;
            grid.Children.Add(bid_ask_rank_buy_board);
            Grid.SetColumn(bid_ask_rank_buy_board, 1);

            bid_ask_rank_tag = TabItemHelp.MakeTemp("Product.Queue", grid, appendix_tab);
            appendix_tab.AddItem(bid_ask_rank_tag);
            bid_ask_rank_tag.PreviewMouseDown += (s, e) => set_tag_height(appendix_tab);

            var infoBox = AddNewsBoxTab(appendix_tab);

            // SendActionNew runs only for a selected tab that has a header, and it receives the
            // event's source.
            appendix_tab.SelectionChanged += (sender, e) =>
            {
                var tab = appendix_tab.SelectedItem as TabItem;
                if (tab?.Header != null)
                {
                    SendActionNew(tab, e.Source);
                }
            };

            // Loaded can fire again each time the strip re-enters the visual tree, so this may
            // repeat; without a news box tab_index is reset to 0.
            appendix_tab.Loaded += (sender, e) =>
            {
                if (infoBox != null)
                {
                    infoBox.Visibility = Visibility.Visible;
                }
                else
                {
                    tab_index = 0;
                }
            };

            return appendix_tab;
        }


        /// <summary>
        /// Each override fixes its getter to the level-2 variant; values passed to the setters go
        /// to the base but are not returned by these getters.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.WeldalioTrend_LEVEL2_KeZhuan; set => base.TrendComponentTypes = value; }
        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.WeldalioCandle_LEVEL2_KeZhuan; set => base.CandleComponentTypes = value; }
        public override CandleMenuToolTypes CandleMenuToolTypes { get => CandleMenuToolTypes.WeldalioCandleMenuTool_Level2; set => base.CandleMenuToolTypes = value; }
        public override CandleMenuItemsTypes CandleMenuItemsTypes { get => CandleMenuItemsTypes.WeldalioCandleMenuItems_Level2; set => base.CandleMenuItemsTypes = value; }
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.WeldalioTrendMenuItems_Level2; set => base.TrendMenuItemsTypes = value; }
        public override TrendMenuToolTypes TrendMenuToolTypes { get => TrendMenuToolTypes.WeldalioTrendMenuTool_Level2; set => base.TrendMenuToolTypes = value; }

        DockPanel MakeRightBottomWidget()
        {
            DockPanel dockPanel = new DockPanel();
            dockPanel.SetBackgroundKey(BrushKeys.F1);
            // MakeBidAskBoard must run first to assign bid_ask_board; the next line then replaces
            // its bottom border of 1 with none.
            MakeBidAskBoard();
            bid_ask_board.BorderThickness = new Thickness(0, 0, 0, 0);
            // The plugin is created by name and wrapped as a widget.
            transaction_history_nav = IPluginBusinessExtension.AsWidget(PluginInfoFactory.CreatePlugin("TradingHistoryMT"));
            transaction_history_nav.CastGroup = WidgetGroups.InLayout;
            dockPanel.AddChild(bid_ask_board, Dock.Top);
            dockPanel.AddChild(transaction_history_nav, Dock.Top);
            return dockPanel;
        }

        public ISecurityCastable default_castor { get; set; }

        DockPanel MakeGrid2RightBottomWidget()
        {
            DockPanel dockPanel = new DockPanel();
            Widget trading_details_panel = IPluginBusinessExtension.AsWidget(PluginInfoFactory.CreatePlugin("TradingDetailsMT"));
            trading_details_panel.CastGroup = WidgetGroups.InLayout;
            // The top border separates trading details from the statistics board above.
            trading_details_panel.BorderThickness = new Thickness(0, 1, 0, 0);
            dockPanel.AddChild(MakeStatusBoard(), Dock.Top);
            dockPanel.AddChild(trading_details_panel, Dock.Top);
            return dockPanel;
        }

        Widget MakeBidAskBoard()
        {
            bid_ask_board = IPluginBusinessExtension.AsWidget(PluginInfoFactory.CreatePlugin("NewBidAskBoardMT"));
            (bid_ask_board as ISetFields).SetFields("level2");
            bid_ask_board.CastGroup = WidgetGroups.InLayout;
            bid_ask_board.BorderThickness = new Thickness(0, 0, 0, 1);
            return bid_ask_board;
        }

        Widget MakeStatusBoard()
        {
            brief_board = IPluginBusinessExtension.AsWidget(PluginInfoFactory.CreatePlugin("KeyStatisticsMT"));
            brief_board.CastGroup = WidgetGroups.InLayout;
            (brief_board as ISetFields).SetFields(page_name);
            return brief_board;
        }

        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            var args = e.Parameter as KeyboardElfResultCastArgs;
            var security = args.new_security;
            if (Security.IsNullOrBad(security)) return;

            // The field layout is chosen before the same-security check, so it is reapplied even
            // when the security repeats.
            if (SecurityToBlock.instance.IsAnyKZZSecurity(security))
            {
                (brief_board as ISetFields).SetFields(FieldGridLayoutKeys.KeZhuan_Bonds);
            }
            else
            {
                (brief_board as ISetFields).SetFields(page_name);
            }

            // pre_args is updated even when the security has not changed.
            pre_args = e.Parameter as KeyboardElfResultCastArgs;

            // For a repeated security only this.security is refreshed: there is no ChangePage, no
            // WarnController update and no tab handling.
            if (oldSecurity == security)
            {
                this.security = security;
                return;
            }
            oldSecurity  = security;
            this.security = security;
            ChangePage(pre_args);
            WarnController.Instance.Security = security;

            foreach (var tablist in BottomContainer.Items)
            {
                var table = tablist as TabItem;
                if (table.Header is Border)
                {
                    table.Header.ToString();
                }
                else
                {
                    table.Header.ToString();
                }
            }


            // The queue tab is made visible before the fallback selection, so it can be picked as
            // the first visible tab.
            bid_ask_rank_tag.Visibility = Visibility.Visible;

            // With no selection, the first visible tab is chosen; if nothing is selected after
            // that, index 0 is forced.
            if (BottomContainer.SelectedIndex < 0)
            {
                var first_visible = BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible == true).FirstOrDefault();
                if (first_visible != null)
                {
                    first_visible.IsSelected = true;
                }
                if (BottomContainer.SelectedIndex < 0)
                {
                    BottomContainer.SelectedIndex = 0;
                }
            }

            // A strip that is 26 pixels high and shows no tab content gets its selection cleared.
            if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }
        }
    }
}
