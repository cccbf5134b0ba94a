/*
 * Builds a REITs quotation page entirely in its constructor. The root is split into a star-sized
 * left side and a right column fixed at 260 pixels. On the left, the chart group sits above a
 * bottom tab container that holds the news tab. The right column stacks a header, the bid/ask
 * board with extra tags, a status board and the trading history, which fills the rest. The trend,
 * candle and menu-tool properties always read back fixed flag sets. Keyboard results switch the
 * page to a new security and reopen the bottom tabs when none is selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Api.Quotes;
using Weldalio.Sdk;
using System;
using System.Linq;
using Weldalio.Plugins;
using Weldalio.Sdk.ContentSecurity;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.LayoutManager;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Util;
using Weldalio.Core.Common;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Core.DataModel;
using System.Windows.Threading;
using Weldalio.Sdk.StockWarn;
using Weldalio.DataVisualization.Interface;
using Weldalio.EventAggragetor;
using Weldalio.Sdk.Misc;
using Weldalio.Core;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// 等同 REIT单子页
    /// </summary>
    public class REITsSubPage : QuotationSubPage, ISubPageHandlers
    {
        public REITsSubPage(string Key)
        {
            this.page_name = Key;
            var layout_manager = MakeRootLayouter();
            // The left cell takes all remaining width through a 100-star length, and the right
            // cell is sized Auto until the fixed width below.
            layout_manager.DivideToChilds(System.Windows.Controls.Dock.Left, new System.Windows.GridLength(100.0, System.Windows.GridUnitType.Star), GridLength.Auto);
            var leftLayouter = layout_manager.ChildCell_0;
            this.right_layouter = layout_manager.ChildCell_1;

            // The right column is pinned at 260 pixels, so the chart side absorbs any resizing.
            this.right_layouter.Width = 260;

            leftLayouter.DivideToChilds(System.Windows.Controls.Dock.Top, new System.Windows.GridLength(100.0, System.Windows.GridUnitType.Star), GridLength.Auto);
            var padding_layout = leftLayouter.ChildCell_0;
            this.bottom_layouter = leftLayouter.ChildCell_1;

            // MakeChargroup reads indicators by page_name, so page_name must be set first, as it
            // is at the top of the constructor.
            padding_layout.SetContent(MakeChargroup());
            this.BottomContainer = MakeBottomContainer();
            this.bottom_layouter.SetContent(this.BottomContainer);
            // btn_lgt comes from the base page and sits on the right of the bottom container's
            // header.
            this.BottomContainer.AddRightControl(this.btn_lgt);

            // The top pair of right-hand boards is Auto-sized, and the bottom pair gets the
            // remaining height.
            this.right_layouter.DivideToChilds(System.Windows.Controls.Dock.Top, GridLength.Auto, new System.Windows.GridLength(100.0, System.Windows.GridUnitType.Star));

            var rightTop = this.right_layouter.ChildCell_0;
            var rightBottom = this.right_layouter.ChildCell_1;

            // 右侧
            rightTop.DivideToChilds(System.Windows.Controls.Dock.Top, GridLength.Auto, GridLength.Auto);
            // The status board takes its natural height, and the trading history below stretches
            // to fill the column.
            rightBottom.DivideToChilds(System.Windows.Controls.Dock.Top, GridLength.Auto, new System.Windows.GridLength(100.0, System.Windows.GridUnitType.Star));

            var rightTop_top = rightTop.ChildCell_0;
            var rightTop_bottom = rightTop.ChildCell_1;

            rightTop_top.SetContent(MakeHeader(Key));
            rightTop_bottom.SetContent(MakeBidAskBoard(Key));


            var rightBottom_top = rightBottom.ChildCell_0;
            var rightBottom_bottom = rightBottom.ChildCell_1;

            rightBottom_top.SetContent(MakeStatusBoard());
            rightBottom_bottom.SetContent(MakeRightBottomWidget(Key));


            Child = layout_manager;
        }


        Widget MakeChargroup()
        {
            // Trend and candle indicators are both looked up by page name from the shared
            // IndicatorConfigManager.
            this.TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            this.CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(page_name);

            return this.MakeChartContainer();
        }

        WidgetContainer MakeBottomContainer()
        {
            // The -1 top margin overlaps the container onto the chart's bottom edge by one pixel.
            var appendix_tab = new WidgetContainer()
            {
                Height = 237,
                HeaderDefualtVisibility = System.Windows.Visibility.Visible,
                Margin = new System.Windows.Thickness(0, -1, 0, 0)
            };

            AddCollapseBottomBehavor(appendix_tab);

            var info_box = ModuleHost.CreateWidget(WidgetKeys.NewsBox);

            // Marked InLayout, the same group that in-layout widgets are tagged with elsewhere on
            // this page.
            info_box.CastGroup = WidgetGroups.InLayout;
            var info_tab = TabItemHelp.MakeTemp("Product.Info", null, appendix_tab);
            info_tab.Content = info_box;
            info_tab.Name = "资讯";

            appendix_tab.AddItem(info_tab);
            info_tab.PreviewMouseDown += (sender, e) =>
            {
                // Each mouse press on the news tab recomputes the tab height through
                // set_tag_height.
                set_tag_height(appendix_tab);
            };

            appendix_tab.SelectionChanged += (sender, e) =>
            {
                var mTabItem = appendix_tab.SelectedItem as TabItem;

                // Only tabs that have a header send an action, using the event source for context.
                if (mTabItem?.Header != null)
                {
                    QuotationSubPage.SendActionNew(mTabItem, e.Source);
                }
            };
            info_tab.IsVisibleChanged += (sender, e) =>
           {
               // Showing the tab also makes the news box visible; hiding it resets tab_index to 0.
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

        Weldalio.Sdk.ModuleModel.WidgetContainer MakeBidAskBoard(string Key)
        {
            var cpanel = new DockPanel();
            var bid_ask = ModuleHost.CreateWidget(WidgetKeys.BidAskBoard);
            (bid_ask as ISetFields).SetFields(Key);
            bid_ask.CastGroup = WidgetGroups.InLayout;

            // Both children dock to the top, so the tags sit directly above the bid/ask board.
            cpanel.AddChild(Makeothertags(this.page_name), System.Windows.Controls.Dock.Top);
            cpanel.AddChild(bid_ask, System.Windows.Controls.Dock.Top);
            var return_value = new WidgetContainer();
            return_value.AddWidget_Animation(cpanel, "Common.Func.BidAskBoard", "买卖盘口");
            return return_value;
        }
        Weldalio.Sdk.ModuleModel.WidgetContainer MakeStatusBoard()
        {
            var status_board = ModuleHost.CreateWidget(WidgetKeys.SecurityBriefBoard);
            status_board.CastGroup = WidgetGroups.InLayout;
            var return_value = new WidgetContainer();
            return_value.SetSingleWidget(status_board, "Common.Func.QuotationBoard", "行情盘口");
            return return_value;
        }
        Weldalio.Sdk.ModuleModel.WidgetContainer MakeRightBottomWidget(string Key)
        {
            var return_value = new WidgetContainer();
            var trading_history = ModuleHost.CreateWidget(WidgetKeys.TradingHistory);
            trading_history.CastGroup = WidgetGroups.InLayout;
            return_value.SetSingleWidget(trading_history, "Common.Brief", "明细");
            
            return return_value;

        }

        public override TrendComponentTypes TrendComponentTypes
        {
            get
            {
                // The getter ignores stored values and always returns these four flags, even
                // though the setter still forwards to the base.
                return TrendComponentTypes.Volumn | TrendComponentTypes.Ratio |
                       TrendComponentTypes.Expand | TrendComponentTypes.Turnover;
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
                return CandleComponentTypes.FutureOptionIndicator;
            }
            set
            {
                base.CandleComponentTypes = value;
            }
        }
        public override TrendMenuToolTypes TrendMenuToolTypes
        {
            get
            {
                return TrendMenuToolTypes.Pen | TrendMenuToolTypes.Erase;
            }
            set
            {
                base.TrendMenuToolTypes = value;
            }
        }
        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)  //处理 公共工具键盘精灵中发出来的事件
        {
            Security item = (e.Parameter as KeyboardElfResultCastArgs).new_security;

            // A null or bad security from the keyboard result leaves the page unchanged.
            if (Security.IsNullOrBad(item))
            {
                return;
            }

            var args = e.Parameter as KeyboardElfResultCastArgs;

            // The page field, the page contents and WarnController all move to the new security in
            // that order.
            this.security = item;

            this.ChangePage(args);            
            WarnController.Instance.Security = item;


            //如果当前打开 tab+hide，则自动打开
            if (this.BottomContainer.SelectedIndex < 0)
            {
                // Selecting each visible tab in turn leaves the last visible one selected; if none
                // is visible, index 0 is forced.
                foreach (TabItem next_item in this.BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    next_item.IsSelected = true;
                }
                if (this.BottomContainer.SelectedIndex < 0)
                    this.BottomContainer.SelectedIndex = 0;
            }
            // With a height of 26 and no tab content showing, the container is treated as
            // collapsed, so the selection is cleared again.
            if (!this.BottomContainer.IsTagContentVisible() && this.BottomContainer.Height == 26)
            {
                this.BottomContainer.SelectedIndex = -1;
            }
        }

    }
}
