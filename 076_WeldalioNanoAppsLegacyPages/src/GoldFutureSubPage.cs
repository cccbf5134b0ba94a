/*
 * Builds a futures quotation sub-page and wires its parts once, in the constructor. The left
 * column holds the chart group above a collapsible bottom tab container. The right column has a
 * font-dependent width and stacks a header, a bid/ask board, a status board and a tabbed pair of
 * trade-history and price-division widgets. The base-class fields right_layouter, bottom_layouter
 * and BottomContainer are filled here and later read by the keyboard and font handlers. A keyboard
 * security pick updates the security, changes the page, updates the warning controller and then
 * repairs the bottom tab selection.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.CMEBusiness;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Extension;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockWarn;
using Weldalio.UI;
using Weldalio.UI.Attach;
using static Weldalio.UI.Theme;
using Weldalio.Core.Interfaces;

namespace Weldalio.NanoApps.LegacyPages
{
    public class GoldFutureSubPage : QuotationSubPage, ISubPageHandlers, IWeekEventFont
    {
        Widget brief_board;

        public GoldFutureSubPage(string Key)
        {
            this.page_name = Key;
            FuturesLayout layout = MakeRootLayouter();
            // The left cell is star-sized, so it takes whatever width the right cell leaves. The
            // right cell is Auto and gets its size from the explicit Width set next.
            layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);

            FuturesLayout child_0 = layout.ChildCell_0;
            this.right_layouter = layout.ChildCell_1;
            // This starting width is replaced by InitRightWidh at the end of the constructor
            // whenever a larger font setting is active.
            right_layouter.Width = 252;

            // The chart fills the vertical space, and the bottom row is Auto, so it takes the 179
            // height given to BottomContainer.
            child_0.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);

            FuturesLayout child_0_0 = child_0.ChildCell_0;
            this.bottom_layouter = child_0.ChildCell_1;

            child_0_0.SetContent(MakeChargroup());

            this.BottomContainer = MakeBottomContainer();
            this.bottom_layouter.SetContent(BottomContainer);

            // The header and bid/ask pair take their natural height, and the status board and
            // history container share the remaining space.
            right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));

            FuturesLayout child_1_0 = right_layouter.ChildCell_0;
            FuturesLayout child_1_1 = right_layouter.ChildCell_1;

            child_1_0.DivideToChilds(Dock.Top, GridLength.Auto, GridLength.Auto);
            child_1_1.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));

            child_1_0.ChildCell_0.SetContent(MakeHeader(Key));
            child_1_0.ChildCell_1.SetContent(MakeBidAskBoard(Key));

            child_1_1.ChildCell_0.SetContent(MakeStatusBoard());
            child_1_1.ChildCell_1.SetContent(MakeRightBottomWidget());
            // The root layout is attached only after every cell has its content.
            this.Child = layout;

            InitRightWidh();
        }

        private Widget MakeChargroup()
        {
            // page_name must already be set, because the indicator lookup and the draw-tool
            // registration below are both keyed on it.
            this.TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            this.CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(page_name);
            var chart_control = MakeChartContainer();
            DrawLineTools_instance.instance.AddChartGroupToPageName(page_name, chart_control);

            return chart_control;
        }
        //图形指标
        public override TrendComponentTypes TrendComponentTypes
        {
            // The getter ignores whatever the setter passed to the base, so this page always
            // reports VarietyWithoutLine.
            get { return TrendComponentTypes.VarietyWithoutLine; }
            set { base.TrendComponentTypes = value; }
        }

        public override CandleComponentTypes CandleComponentTypes
        {
            get { return CandleComponentTypes.VarietyWithoutLine; }
            set { base.CandleComponentTypes = value; }
        }
        private WidgetContainer MakeBottomContainer()
        {
            // The -1 top margin pulls the container up one pixel over the row above it.
            var appendix_tab = new WidgetContainer()
            {
                Height = 179,
                TabItemMinWidth = 50,
                HeaderDefualtVisibility = Visibility.Visible,
                Margin = new Thickness(0, -1, 0, 0),
            };
            AddCollapseBottomBehavor(appendix_tab);

            var info_box = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
            info_box.CastGroup = WidgetGroups.InLayout;

            TabItem tab_item = TabItemHelp.MakeTemp("Product.Info", null, appendix_tab);
            tab_item.Content = info_box;
            tab_item.Name = "资讯";
            appendix_tab.AddItem(tab_item);

            tab_item.PreviewMouseDown += (sender, e) =>
            {
                // Runs on preview, before the tab handles the click, so set_tag_height sees the
                // container in its pre-click state.
                set_tag_height(appendix_tab);
            };

            tab_item.IsVisibleChanged += (sender, e) =>
            {
                // When shown, the news box is made visible. When hidden, the inherited tab_index
                // is reset to 0.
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

        private Widget MakeBidAskBoard(string Key)
        {
            Widget board = ModuleHost.CreateWidget(WidgetKeys.BidAskBoard);
            (board as ISetFields).SetFields(Key);
            board.CastGroup = WidgetGroups.InLayout;
            return board;
        }


        private Widget MakeStatusBoard()
        {
            brief_board = ModuleHost.CreateWidget(WidgetKeys.SecurityBriefBoard);
            brief_board.CastGroup = WidgetGroups.InLayout;
            return brief_board;
        }

        private WidgetContainer MakeRightBottomWidget()
        {
            var widgetcontainer = new WidgetContainer { TabStripPlacement = Dock.Bottom,
                HeaderDefualtVisibility = Visibility.Visible
            };

            var tradingHistory = ModuleHost.CreateWidget(WidgetKeys.TradingHistory);
            var PartPrice = ModuleHost.CreateWidget(WidgetKeys.PartPrice);
            (tradingHistory as IHeaderSet).ShowHeader();
            tradingHistory.CastGroup = WidgetGroups.InLayout;
            PartPrice.CastGroup = WidgetGroups.InLayout;
            tradingHistory.BorderThickness = new Thickness(1);

            widgetcontainer.AddWidget_Animation(tradingHistory, "Common.Brief", "明细", null);
            widgetcontainer.AddWidget_Animation(PartPrice, "Product.PriceDivision", "分价", null);
            return widgetcontainer;
        }

        public void  handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            // Reads the picked security before any state changes.
            var ret_value = (e.Parameter as KeyboardElfResultCastArgs).new_security;                
            if (Security.IsNullOrBad(ret_value))
            {
                // A null or bad security returns here, leaving pre_args, security and the page
                // untouched.
                return;
            }
            pre_args = (e.Parameter as KeyboardElfResultCastArgs);
            security = ret_value;
            ChangePage(pre_args);
            //更新预警和预警列表的证券信息
            WarnController.Instance.Security = ret_value;
            // Selects the first visible tab when none is selected. If none is visible, it falls
            // back to index 0.
            if (BottomContainer.SelectedIndex < 0)
            {
                foreach (var nextitem in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    nextitem.IsSelected = true;
                    break;
                }

                if (BottomContainer.SelectedIndex < 0)
                {
                    BottomContainer.SelectedIndex = 0;
                }
            }
            // When the tab content is not visible and the height is exactly 26, the selection made
            // above is cleared again to -1.
            if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Holds the arguments of the last accepted keyboard pick.
        /// </summary>
        KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();

        public void FontSizeChangedEvent(Type managerType, EventArgs e)
        {
            InitRightWidh();
        }

        void InitRightWidh()
        {
            if (right_layouter != null)
            {
                // IsBigger is tested first. IsBigger true gives 290, IsBigger false with IsBiggest
                // true gives 300, and anything else gives 252.
                right_layouter.Width = Theme.Fonts.IsBigger ? 290 : Theme.Fonts.IsBiggest ? 300 : 252;
            }
        }
    }
}
