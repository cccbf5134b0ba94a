/*
 * Builds a fund quotation sub-page from nested layouters. The left side has a chart area above a
 * bottom tab container. The right side has a header, a bid/ask board, a status board and a trade
 * detail list. The bottom container holds a news tab and a holdings tab, and pressing either one
 * resizes the container through set_tag_height. A keyboard-elf result switches the page to the new
 * security, updates the warning controller and makes sure a bottom tab is selected; font-size
 * changes recompute the width of the right column.
 */
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.StockWarn;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Plugin.Interface;
using Weldalio.Core;

namespace Weldalio.NanoApps.LegacyPages
{
    public class FundSubPage : QuotationSubPage, ISubPageHandlers, Weldalio.UI.IWeekEventFont
    {
        private Widget brief_board = null;
        private WidgetContainer bid_ask_container = new WidgetContainer();

        private KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();
        public FundSubPage(string Key)
        {
            // page_name is set first because MakeChargroup reads it to load the indicator
            // settings.
            page_name = Key;
            var root_layouter = MakeRootLayouter();
            // In the root split, the left cell takes the remaining width as a star, and the Auto
            // right cell starts at 260 wide.
            root_layouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            var left_layouter = root_layouter.ChildCell_0;
            right_layouter = root_layouter.ChildCell_1;
            right_layouter.Width = 260;

            left_layouter.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            var content_layouter = left_layouter.ChildCell_0;
            bottom_layouter = left_layouter.ChildCell_1;
            content_layouter.SetContent(MakeChargroup());
            BottomContainer = MakeBottomContainer();
            bottom_layouter.SetContent(BottomContainer);
            // btn_lgt is added to the right side of the bottom container.
            BottomContainer.AddRightControl(btn_lgt);

            // The right column's top half holds the header over the bid/ask board. Its bottom half
            // holds the status board over the trade detail list, which takes the remaining height.
            right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            var top_half = right_layouter.ChildCell_0;
            var bottom_half = right_layouter.ChildCell_1;
            top_half.DivideToChilds(Dock.Top, GridLength.Auto, GridLength.Auto);
            bottom_half.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            top_half.ChildCell_0.SetContent(MakeHeader(Key));
            top_half.ChildCell_1.SetContent(MakeBidAskBoard(Key));
            bottom_half.ChildCell_0.SetContent(MakeStatusBoard(Key));
            bottom_half.ChildCell_1.SetContent(MakeRightBottomWidget(Key));
            // Called once the layout exists, so the right width follows the current font size from
            // the start.
            this.InitRightWidh();
            this.Child = root_layouter;
        }
        Widget MakeChargroup()
        {
            // The trend and candle indicator lists for page_name are set before the chart
            // container is made.
            TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(page_name);
            return MakeChartContainer();
        }

        WidgetContainer MakeBottomContainer()
        {
            // The container starts 179 high, and its -1 top margin pulls it up one pixel over the
            // cell above.
            var appendix_tab = new WidgetContainer()
            {
                Height = 179,
                HeaderDefualtVisibility = Visibility.Visible,
                Margin = new Thickness(0, -1, 0, 0),
            };
            AddCollapseBottomBehavor(appendix_tab);
            var info_box = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
            info_box.CastGroup = WidgetGroups.InLayout;
            var info_tag = TabItemHelp.MakeTemp("Product.Info", null, appendix_tab);
            info_tag.Content = info_box;
            info_tag.Name = "资讯";
            appendix_tab.Items.Add(info_tag);

            var grid = new NewAwkwardnessVoteGridWidget();
            var holdstock_tag = TabItemHelp.MakeTemp("Product.HoldSharesStock", grid, appendix_tab);
            appendix_tab.Items.Add(holdstock_tag);


            // Pressing either tab calls set_tag_height on the container; the holdings tab sends an
            // action with its labels first.
            info_tag.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
            {
                set_tag_height(appendix_tab);
            };
            holdstock_tag.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
            {
                WeldalioBratenor.Current.SendActionNew(24842, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "底部", "持仓股");

                set_tag_height(appendix_tab);
            };
            // A newly selected tab is reported only when it has a header.
            appendix_tab.SelectionChanged += (object sender, SelectionChangedEventArgs e) =>
            {
                var the_widget = appendix_tab.SelectedItem as TabItem;
                if (the_widget?.Header != null)
                {
                    QuotationSubPage.SendActionNew(the_widget, e.Source);
                }
            };
            // When the news tab is shown, its widget is made visible; when the tab is hidden,
            // tab_index goes back to 0.
            info_tag.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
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

        DockPanel MakeBidAskBoard(string Key)
        {
            var v_layout = new DockPanel();
            var othertags = Makeothertags(Key);
            v_layout.AddChild(othertags, Dock.Top);
            // The bid/ask board is a plugin created by name and given the page key through
            // ISetFields before it is placed in bid_ask_container.
            var plugin = PluginInfoFactory.CreatePlugin("NewBidAskBoardMT").AsWidget();
            (plugin as ISetFields).SetFields(Key);
            bid_ask_container.SetSingleWidget(plugin, "Common.Func.BidAskBoard", "买卖盘口", Visibility.Visible);
            plugin.CastGroup = WidgetGroups.InLayout;
            v_layout.AddChild(bid_ask_container, Dock.Top);
            return v_layout;
        }

        WidgetContainer MakeStatusBoard(string Key)
        {
            // brief_board keeps the status plugin, which is framed by borders on the top and
            // bottom only.
            brief_board = PluginInfoFactory.CreatePlugin("KeyStatisticsMT").AsWidget();
            brief_board.CastGroup = WidgetGroups.InLayout;
            ((brief_board) as ISetFields).SetFields(Key);
            var container = new WidgetContainer();
            container.SetBorderBrushKey(BrushKeys.L1);
            container.BorderThickness = new Thickness(0, 1, 0, 1);
            container.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", Visibility.Visible);
            return container;
        }

        WidgetContainer MakeRightBottomWidget(string Key)
        {
            var container = new WidgetContainer();
            var dtl_plugin = PluginInfoFactory.CreatePlugin("TradingHistoryMT").AsWidget();
            dtl_plugin.CastGroup = WidgetGroups.InLayout;
            container.SetSingleWidget(dtl_plugin, "Common.Brief", "明细", Visibility.Visible);
            return container;
        }


        #region QuotationSubPage 
        /// <summary>
        /// Each override in this region passes assignments to the base setter, but its getter
        /// returns the fixed value shown, so reading the property never reflects what was assigned.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes
        {
            get
            {
                return TrendComponentTypes.KLine;
            }
            set
            {
                base.TrendComponentTypes = value;
            }
        }

        public override CandleComponentTypes CandleComponentTypes
        {
            get
            {
                return CandleComponentTypes.Tech | CandleComponentTypes.Trend;
            }
            set
            {
                base.CandleComponentTypes = value;
            }
        }
        public override CandleMenuToolTypes CandleMenuToolTypes
        {
            get
            {
                return CandleMenuToolTypes.AutoRefresh;
            }
            set
            {
                base.CandleMenuToolTypes = value;
            }
        }

        public override CandleMenuItemsTypes CandleMenuItemsTypes
        {
            get
            {
                return CandleMenuItemsTypes.DrawTools;
            }
            set
            {
                base.CandleMenuItemsTypes = value;
            }
        }

        public override TrendMenuItemsTypes TrendMenuItemsTypes
        {
            get
            {
                return TrendMenuItemsTypes.FullScreen;
            }
            set
            {
                base.TrendMenuItemsTypes = value;
            }
        }
        public override TrendMenuToolTypes TrendMenuToolTypes
        {
            get
            {
                return TrendMenuToolTypes.FiveDayPriceLine | TrendMenuToolTypes.AutoRefresh;
            }
            set
            {
                base.TrendMenuToolTypes = value;
            }
        }
        #endregion
        public void handled_keyboard_event(Object sender, ExecutedRoutedEventArgs e)
        {
            // Only a good security is acted on; a null or bad one leaves the page unchanged. The
            // args are kept in pre_args before ChangePage runs with them.
            Security m_new_securiy = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (Security.IsNullOrBad(m_new_securiy))
            {
                return;
            }
            security = m_new_securiy;
            pre_args = e.Parameter as KeyboardElfResultCastArgs;
            ChangePage(pre_args);

            WarnController.Instance.Security = m_new_securiy;

            // If no bottom tab is selected, the first visible tab is selected, or index 0 if none
            // is visible.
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
            // If the tag content is not visible and the container's height is exactly 26, the
            // selection is cleared again.
            if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26) BottomContainer.SelectedIndex = -1;
        }

        public void FontSizeChangedEvent(Type managerType, EventArgs e)
        {
            // A font-size change only recomputes the right width.
            this.InitRightWidh();
        }
        private void InitRightWidh()
        {
            if (right_layouter != null)
            {
                // IsBigger is checked first: the width is 290 when it is set, otherwise 300 when
                // IsBiggest is set, otherwise 260.
                right_layouter.Width = Theme.Fonts.IsBigger ? 290 : Theme.Fonts.IsBiggest ? 300 : 260;
            }
        }
    }
}
