/*
 * Builds a quotation page from nested layout cells and handles keyboard-driven security changes.
 * The left side holds a chart group above a tabbed bottom container with a news box, and the right
 * side is a fixed-width column stacking a header, a brief board and a trading-history widget. When
 * a keyboard result arrives with a usable security, the handler stores it, switches the page and
 * makes sure a bottom tab is selected.
 */
using CefSharp;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockWarn;
using Weldalio.Table;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Weldalio.NanoApps.LegacyPages
{
    public class NewQuotationPage : QuotationSubPage, ISubPageHandlers
    {
        /// <summary>
        /// Holds the most recent accepted keyboard result; it starts as an empty instance, so it is
        /// not null before the first event.
        /// </summary>
        KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();
        Weldalio.Sdk.ModuleModel.Widget ChartGridModule;
        Weldalio.Sdk.ModuleModel.Widget brief_board;
        /// <summary>
        /// The order matters here: page_name is assigned before MakeChargroup, which reads it to
        /// load indicators and to register the chart group.
        /// </summary>
        public NewQuotationPage(string Key)
        {

            this.page_name = Key;
            FuturesLayout root = MakeRootLayouter();

            // The left cell takes all remaining width (star), and the right cell is sized Auto,
            // then pinned to 252 below.
            root.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            FuturesLayout left_layouter = root.ChildCell_0;
            this.right_layouter = root.ChildCell_1;

            this.right_layouter.Width = 252d;
            // The charts get the remaining height, and the bottom tab container keeps its own
            // fixed height through the Auto row.
            left_layouter.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            FuturesLayout charts_layouter = left_layouter.ChildCell_0;
            this.bottom_layouter = left_layouter.ChildCell_1;

            charts_layouter.SetContent(this.MakeChargroup());

            this.BottomContainer = MakeBottomContainer();
            this.bottom_layouter.SetContent(this.BottomContainer);
            // The right column stacks an Auto header over a star area, which is split again so the
            // brief board sits directly under the header and the trading history fills the rest.
            this.right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));

            FuturesLayout header_layouter = this.right_layouter.ChildCell_0;
            FuturesLayout status_layouter = this.right_layouter.ChildCell_1;
            status_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            FuturesLayout formLayouter = status_layouter.ChildCell_0;
            FuturesLayout detailLayouter = status_layouter.ChildCell_1;

            //右边上面部分 header_layouter
            header_layouter.SetContent(MakeHeader(Key));
            //紧贴头部
            formLayouter.SetContent(MakeStatusBoard());
            //右边下面部分 detailLayouter
            detailLayouter.SetContent(MakeRightBottomWidget());

            this.Child = root;
        }

        /// <summary>
        /// Each of these getters returns fixed flags; a value assigned is passed to the base setter
        /// but is not what this property returns.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes { get => TrendComponentTypes.MA | TrendComponentTypes.BOLL; set { base.TrendComponentTypes = value; } }
        public override CandleComponentTypes CandleComponentTypes { get => CandleComponentTypes.MA | CandleComponentTypes.VOL; set { base.CandleComponentTypes = value; } }
        public override TrendMenuItemsTypes TrendMenuItemsTypes { get => TrendMenuItemsTypes.呼吸光圈 | TrendMenuItemsTypes.旋转放大 | TrendMenuItemsTypes.时间图钉; set { base.TrendMenuItemsTypes = value; } }
        public override TrendMenuToolTypes TrendMenuToolTypes { get => TrendMenuToolTypes.画线指标面板 | TrendMenuToolTypes.常用工具栏; set { base.TrendMenuToolTypes = value; } }



        private Weldalio.Sdk.ModuleModel.Widget MakeChargroup()
        {
            // Indicators are looked up by page_name, so the field must already be set when this
            // runs.
            this.TrendIndicator = Weldalio.Sdk.IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            this.CandleIndicator = Weldalio.Sdk.IndicatorConfigManager.Instance.GetCandleIndicators(page_name);
            this.ChartGridModule = base.MakeChartContainer();
            Weldalio.Common.DrawLineTools_instance.instance.AddChartGroupToPageName(page_name, this.ChartGridModule);
            return this.ChartGridModule;
        }

        WidgetContainer MakeBottomContainer()
        {
            // The negative top margin pulls the container up by one pixel against the chart area
            // above it.
            var container = new WidgetContainer() { Height = 179d, TabItemMinWidth = 50d, HeaderDefualtVisibility = Visibility.Visible , Margin = new Thickness(0, -1,0,0)};
            var appendix_tab = container;
            AddCollapseBottomBehavor(appendix_tab);

            var info_box = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
            info_box.CastGroup = WidgetGroups.InLayout;
            var tabitem = TabItemHelp.MakeTemp("Product.Info", null, appendix_tab);
            tabitem.Content = info_box;
            tabitem.Name = "资讯";
            appendix_tab.AddItem(tabitem);
            tabitem.PreviewMouseDown += (sender, e) =>
            {
                this.set_tag_height(appendix_tab);
            };
            // When the news tab becomes visible, its widget is shown; when it is hidden, tab_index
            // is reset to 0.
            tabitem.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    info_box.Visibility = Visibility.Visible;
                }
                else
                {
                    tab_index = 0;
                }
            };

            return appendix_tab;
        }



        /// <summary>
        /// 打造状态栏
        /// </summary>
        /// <returns></returns>
        WidgetContainer MakeStatusBoard()
        {
            brief_board = ModuleHost.CreateWidget(WidgetKeys.SecurityBriefBoard);

            brief_board.CastGroup = WidgetGroups.InLayout;
            var quote_panel_container = new WidgetContainer();
            quote_panel_container.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", Visibility.Visible);
            return quote_panel_container;
        }
        /// <summary>
        /// 打造右边底部部件
        /// </summary>
        /// <returns></returns>
        WidgetContainer MakeRightBottomWidget()
        {
            var radar = ModuleHost.CreateWidget(WidgetKeys.TradingHistory);
            radar.CastGroup = WidgetGroups.InLayout;
            var widgetContainer = new WidgetContainer();
            widgetContainer.SetSingleWidget(radar, "Common.Brief", "明细", Visibility.Visible);
            return widgetContainer;
        }

        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            var release_args = (e.Parameter as KeyboardElfResultCastArgs);
            var security = release_args.new_security;
            // An unusable security ends the handler early, leaving pre_args, the current security
            // and the warning controller unchanged.
            if (Security.IsNullOrBad(security))
            {
                return;
            }

            pre_args = (e.Parameter as KeyboardElfResultCastArgs);
            this.security = security;
            ChangePage(pre_args);
            // The warning controller's security is updated only after the page has switched.
            Weldalio.Sdk.StockWarn.WarnController.Instance.Security = security;
            // With no tab selected, the first visible tab is selected instead; for example, if
            // only the second tab is visible, it becomes selected. If none is visible, index 0 is
            // forced.
            if (this.BottomContainer.SelectedIndex < 0)
            {
                foreach (var item in this.BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    item.IsSelected = true;
                    break;
                }
                if (this.BottomContainer.SelectedIndex < 0)
                {
                    this.BottomContainer.SelectedIndex = 0;
                }
            }
            // When the tag content is not shown and the container height is exactly 26, the
            // selection is cleared, so the earlier default selection is undone.
            if(!this.BottomContainer.IsTagContentVisible()&&this.BottomContainer.Height == 26)
            {
                this.BottomContainer.SelectedIndex = -1;
            }
        }
    }
}
