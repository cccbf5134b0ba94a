/*
 * Builds a quotation sub-page for one page key and re-targets it when keyboard input picks a new
 * security. The constructor splits the root into a left area that takes the spare width and a
 * right column fixed at 252. The left area holds the chart group above the bottom container. The
 * right column holds the header, then the security brief board, then the trading-history widget.
 * The trend and candle chart types are fixed by their getters. The keyboard handler stores the new
 * security, calls ChangePage, and then adjusts which tab of the bottom container is selected.
 */
using System.Linq;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Input;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.NanoApps.LegacyPages
{
    public class FuturesIndexSubPage : QuotationSubPage, ISubPageHandlers
    {
        private Widget brief_board;
        /// <summary>
        /// Starts as an empty args object so it is never null before the first keyboard input; each
        /// accepted keyboard result replaces it.
        /// </summary>
        private KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();
        public FuturesIndexSubPage(string Key)
        {
            this.page_name = Key;
            FuturesLayout rootlayout = MakeRootLayouter();
            // The star-sized first cell takes all width the auto-sized right cell leaves, and the
            // right cell is then pinned to 252.
            rootlayout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            FuturesLayout leftlayout = rootlayout.ChildCell_0;
            this.right_layouter = rootlayout.ChildCell_1;
            this.right_layouter.Width = 252;

            // The chart cell fills the height, and the bottom cell takes only the height its
            // content needs.
            leftlayout.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            FuturesLayout Charlayouter = leftlayout.ChildCell_0;
            this.bottom_layouter = leftlayout.ChildCell_1;
            // MakeChargroup reads page_name, so the assignment to page_name at the top of the
            // constructor must stay before this call.
            Charlayouter.SetContent(this.MakeChargroup());
            this.BottomContainer = this.MakeBottomContainer();

            // The header gets its natural height; the rest is split again below into an
            // auto-height status board and a history widget that fills the remainder.
            right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            FuturesLayout topRightLayout = right_layouter.ChildCell_0;
            FuturesLayout bottomLayout = right_layouter.ChildCell_1;

            bottomLayout.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            topRightLayout.SetContent(MakeHeader(Key));
            bottomLayout.ChildCell_0.SetContent(MakeStatusBoard());
            bottomLayout.ChildCell_1.SetContent(MakeRightBottomWidget());
            this.Child = rootlayout;
        }
        /// <summary>
        /// Loads the trend and candle indicator settings for this page name so they are set before
        /// MakeChartContainer runs.
        /// </summary>
        private Widget MakeChargroup()
        {
            this.TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            this.CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(page_name);
            return this.MakeChartContainer();
        }
        private WidgetContainer MakeBottomContainer()
        {
            return new WidgetContainer();
        }
        private WidgetContainer MakeStatusBoard()
        {
            brief_board = ModuleHost.CreateWidget(WidgetKeys.SecurityBriefBoard);
            brief_board.CastGroup = WidgetGroups.InLayout;
            WidgetContainer TabHost = new WidgetContainer();
            TabHost.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", Visibility.Visible);
            return TabHost;
        }
        private WidgetContainer MakeRightBottomWidget()
        {
            WidgetContainer widgetContainer = new WidgetContainer();
            Widget widtrade_intraday = ModuleHost.CreateWidget(WidgetKeys.TradingHistory);
            widtrade_intraday.CastGroup = WidgetGroups.InLayout;
            widgetContainer.SetSingleWidget(widtrade_intraday, "Common.Brief", "明细", Visibility.Visible);
            // Draws only a 1-pixel top border, which separates the history list from the status
            // board above it.
            widgetContainer.BorderThickness = new Thickness(0, 1, 0, 0);
            widgetContainer.SetBorderBrushKey(BrushKeys.L2);
            return widgetContainer;
        }

        /// <summary>
        /// The getter ignores any stored value and returns time, price and volume charts. The
        /// setter still passes the value to the base, but reads through this property never show
        /// it.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes
        {
            get
            {
                return TrendComponentTypes.TimeChart | TrendComponentTypes.PriceChart |
                  TrendComponentTypes.VolumeChart;
            }

            set
            {
                base.TrendComponentTypes = value;
            }
        }
        /// <summary>
        /// Like the trend property, this returns price and volume charts whatever was last set.
        /// </summary>
        public override CandleComponentTypes CandleComponentTypes
        {
            get
            {
                return CandleComponentTypes.PriceChart |
                     CandleComponentTypes.VolumeChart;
            }
            set
            {
                base.CandleComponentTypes = value;
            }
        }
        /// <summary>
        /// 处理指点精灵输入
        /// </summary>
        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            var keyBoardCastArgs = e.Parameter as KeyboardElfResultCastArgs;
            Security security = keyBoardCastArgs.new_security;
            // A null or bad security ends the handler here, leaving pre_args, security and the tab
            // selection unchanged.
            if (Security.IsNullOrBad(security))
            {
                return;
            }

            // The args and security are stored before ChangePage so the page switch sees the new
            // values.
            this.pre_args = e.Parameter as KeyboardElfResultCastArgs;
            this.security = security;
            this.ChangePage(this.pre_args);
            Weldalio.Sdk.StockWarn.WarnController.Instance.Security = security;

            //当组件未选择被选中时，选如可见元素第一个(设置当前证券时触发)
            //When the component is not selected, select the first element (set the current security time)
            if (this.BottomContainer.SelectedIndex < 0)
            {
                // Selects the first visible tab and stops after it; hidden tabs are skipped.
                foreach (TabItem tabitem in this.BottomContainer.Items.Cast<TabItem>().Where<TabItem>(delegate (TabItem nextitem)
                {
                    return nextitem.IsVisible;
                }))
                {
                    tabitem.IsSelected = true;
                    break;
                }
                // If no visible tab could be selected, this falls back to the first tab by index.
                if (this.BottomContainer.SelectedIndex < 0)
                {
                    this.BottomContainer.SelectedIndex = 0;
                }
            }

            //当默认栏隐藏时，标签处于选中状态，标签被隐藏的情况（如当前数据为行业概念数据时）
            //When the default bar is hidden, the label is selected, and the label is hidden (such as when the current data is industry concept data)
            if (!this.BottomContainer.IsTagContentVisible() && this.BottomContainer.Height == 26)
            {
                // When the tag content is hidden and the container is at height 26, the selection
                // is cleared, so no tab is shown as selected.
                this.BottomContainer.SelectedIndex = -1;
            }
        }
    }
}
