/*
 * Builds a quotation page for one security out of nested splittable layouts: a chart over a tab
 * strip on the left, and a right column 252 pixels wide holding a header, a quotation board and a
 * trading history widget. The constructor sets page_name before building the chart, because the
 * indicator lookups are keyed by it. handled_keyboard_event applies a security picked from the
 * keyboard. It stores the args, calls ChangePage, points WarnController at the security, and then
 * repairs the selection of the bottom tab strip.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockWarn;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Weldalio.NanoApps.LegacyPages
{
    public class ExchangeSubPage : QuotationSubPage, ISubPageHandlers
    {
        /// <summary>
        /// Assigned in MakeStatusBoard while the constructor runs.
        /// </summary>
        Widget brief_board;
        /// <summary>
        /// Starts as an empty instance rather than null, so it holds an object before the first
        /// keyboard event arrives.
        /// </summary>
        KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();

        public ExchangeSubPage(string Key)
        {
            page_name = Key;
            var root_layouter = MakeRootLayouter();
            {
                // The star column takes whatever width is left, and the Auto column follows
                // right_layouter's fixed 252-pixel width, so window resizes only change the chart
                // side.
                root_layouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
                var left_layouter = root_layouter.ChildCell_0;
                right_layouter = root_layouter.ChildCell_1;
                right_layouter.Width = 252.0;
                {
                    // The chart gets the remaining height, and the Auto row follows
                    // BottomContainer's own height of 179.
                    left_layouter.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);
                    var up_layouter = left_layouter.ChildCell_0;
                    bottom_layouter = left_layouter.ChildCell_1;
                    up_layouter.SetContent(MakeChargroup());
                    // Stored in the field as well as placed in the layout, because
                    // handled_keyboard_event reads its selection and height later.
                    BottomContainer = MakeBottomContainer();
                    bottom_layouter.SetContent(BottomContainer);
                }
                {

                    // The header takes its natural height at the top, and the rest is split again
                    // so the board sizes to content and the history fills what remains.
                    right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
                    var right_layouter_top = right_layouter.ChildCell_0;
                    var right_layouter_bottom = right_layouter.ChildCell_1;
                    {
                        right_layouter_bottom.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
                        right_layouter_top.SetContent(MakeHeader(Key));
                        right_layouter_bottom.ChildCell_0.SetContent(MakeStatusBoard());
                        right_layouter_bottom.ChildCell_1.SetContent(MakeRightBottomWidget());
                    }
                }
                Child = root_layouter;
            }
        }
        Widget MakeChargroup()
        {
            TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(page_name);
            return MakeChartContainer();
        }

        /// <summary>
        /// The getter always reports the normal trend type; a value passed to the setter reaches
        /// the base but is never returned by this getter.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.WeldalioTrend_Normal; set => base.TrendComponentTypes = value; }
        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.WeldalioCandle_Normal; set => base.CandleComponentTypes = value; }

        WidgetContainer MakeBottomContainer()
        {
            // The negative top margin pulls the strip up one pixel so its edge overlaps the
            // chart's bottom edge.
            WidgetContainer appendix_tab = new WidgetContainer
            {
                Height = 179.0,
                HeaderDefualtVisibility = Visibility.Visible,
                Margin = new Thickness(0, -1, 0, 0),
            };
            AddCollapseBottomBehavor(appendix_tab);
            var infoBox = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
            infoBox.CastGroup = WidgetGroups.InLayout;
            var infoTableTag = TabItemHelp.MakeTemp("Product.Info", null, appendix_tab);
            infoTableTag.Content = infoBox;
            infoTableTag.Name = "资讯";
            appendix_tab.Items.Add(infoTableTag);
            // PreviewMouseDown tunnels, so set_tag_height runs before the tab itself reacts to the
            // click.
            infoTableTag.PreviewMouseDown += (s, e) =>
            {
                set_tag_height(appendix_tab);
            };
            // Showing the tab also makes the news box visible; hiding it resets tab_index to 0.
            infoTableTag.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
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

        WidgetContainer MakeStatusBoard()
        {
            brief_board = ModuleHost.CreateWidget(WidgetKeys.SecurityBriefBoard);
            brief_board.CastGroup = WidgetGroups.InLayout;

            WidgetContainer tableHeaderTab = new WidgetContainer() { BorderThickness = new Thickness(0, 0, 0, 1) };
            tableHeaderTab.SetBorderBrushKey(BrushKeys.L1);
            tableHeaderTab.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", Visibility.Visible);
            return tableHeaderTab;
        }
        WidgetContainer MakeRightBottomWidget()
        {
            WidgetContainer trader_details = new WidgetContainer();
            Widget trading_details_panel = ModuleHost.CreateWidget(WidgetKeys.TradingHistory);
            trading_details_panel.CastGroup = WidgetGroups.InLayout;
            trader_details.SetSingleWidget(trading_details_panel, "Common.Brief", "明细", Visibility.Visible);
            return trader_details;
        }

        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter must be a KeyboardElfResultCastArgs, since args is
            // dereferenced right away.
            var args = e.Parameter as KeyboardElfResultCastArgs;
            var security = args.new_security;
            // A null or bad security leaves pre_args, security and the page untouched.
            if (Security.IsNullOrBad(security)) return;

            // pre_args and security are set before ChangePage runs, so the page change sees the
            // new values.
            pre_args = args;
            this.security = security;
            ChangePage(pre_args);
            WarnController.Instance.Security = security;

            // With nothing selected, the first visible tab is chosen; if none is visible, or the
            // selection did not take, index 0 is forced.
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

            // When the tab content is hidden and the strip sits at 26 pixels high, the selection
            // is cleared so that no tab shows as active.
            if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }
        }
    }
}
