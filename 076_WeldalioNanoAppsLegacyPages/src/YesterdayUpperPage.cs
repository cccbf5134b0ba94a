/*
 * Builds a WPF quotation sub-page for limit-up stocks. The main area holds a chart over a
 * collapsible news tab strip. A 485-wide right column holds the header, then a row splitting the
 * quote board and money-making-effect widget from a capital-flow plugin, and below that a tab
 * control with three limit-up grids of different types. The header's average-price event feeds the
 * effect widget. handled_keyboard_event takes a security from a keyboard-elf cast, changes page,
 * reassigns the security only when it differs, and restores a bottom tab selection only while the
 * page is visible.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using StockWarn = Weldalio.Sdk.StockWarn;

namespace Weldalio.NanoApps.LegacyPages
{
    public class YesterdayUpperPage : QuotationSubPage, ISubPageHandlers
    {
        //设置页面的动态值
        Widget brief_board;

        /// <summary>
        /// Last args accepted by handled_keyboard_event; replaced only for a valid security.
        /// </summary>
        KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();
        public YesterdayUpperPage(string Key)
        {
            // Set before MakeChargroup, which loads indicators by page_name.
            page_name = Key;
            //根布局器
            var rootLayouter = MakeRootLayouter();
            rootLayouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            //第一个菜单
            var level1Layouter = rootLayouter.ChildCell_0;
            //右侧信息栏，m_RightBar
            right_layouter = rootLayouter.ChildCell_1;
            // Wider than the block page's right bar because its top row holds two widgets side by
            // side.
            right_layouter.Width = 485;
            //第一个菜单的分割线
            level1Layouter.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            var upperLayouter = level1Layouter.ChildCell_0;
            bottom_layouter = level1Layouter.ChildCell_1;
            //m_Main的第一行：GridWidget + scaleToarea
            upperLayouter.SetContent(MakeChargroup());
            //m_Main的第二行的快捷栏
            BottomContainer = MakeBottomContainer();

            bottom_layouter.SetContent(BottomContainer);
            BottomContainer.AddRightControl(btn_lgt);
            //m_RightBar部分：创建右部布局器
            right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            var rightBarUpper = right_layouter.ChildCell_0;
            var rightBarBottom = right_layouter.ChildCell_1;
            //m_RightBar部分：添加
            rightBarUpper.SetContent(MakeHeader(Key));
            rightBarBottom.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            var Head = rightBarBottom.ChildCell_0;
            var Body = rightBarBottom.ChildCell_1;
            // The row is split 55:46 by stars; at the full 485 that is about 264 for the boards
            // and 221 for capital flow.
            Head.DivideToChilds(Dock.Left, new GridLength(55, GridUnitType.Star), new GridLength(46, GridUnitType.Star));
            Head.ChildCell_0.SetContent(MakeCenterWidget());
            Head.ChildCell_1.SetContent(MakeCapitalFlow());
            // The tab control of limit-up grids takes all remaining height.
            Body.SetContent(MakeRightBottomWidget());
            Child = rootLayouter;
        }

        Widget MakeChargroup()
        {
            // The indicator sets are assigned before MakeChartContainer is called.
            TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(page_name);
            return (MakeChartContainer());
        }

        /// <summary>
        /// Getter returns a constant whatever the setter passed to the base: title and right button
        /// on the trend chart.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes
        {
            get
            {
                return TrendComponentTypes.Title | TrendComponentTypes.RightButton;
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
                // The candle chart shows title plus both buttons.
                return CandleComponentTypes.Title | CandleComponentTypes.LeftButton | CandleComponentTypes.RightButton;
            }
            set
            {
                base.CandleComponentTypes = value;
            }
        }

        //11、第二行：快捷栏中的TabItems
        WidgetContainer MakeBottomContainer()
        {
            // Same bottom strip as the block page: 179 high expanded, shifted up one pixel.
            var tc = new WidgetContainer
            {
                Height = 179,
                HeaderDefualtVisibility = Visibility.Visible,
                Margin = new Thickness(0, -1, 0, 0)
            };
            var appendix_tab = tc;
            AddCollapseBottomBehavor(appendix_tab);
            //资讯
            Widget info_box = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
            info_box.CastGroup = WidgetGroups.InLayout;
            var newsTabItem = TabItemHelp.MakeTemp("Product.Info"/*资讯*/, null, appendix_tab);
            newsTabItem.Content = info_box;
            newsTabItem.Name = "资讯";
            appendix_tab.Items.Add(newsTabItem);

            // Adjusts the container height before the tab handles the press.
            newsTabItem.PreviewMouseDown += (sender, e) =>
            {
                set_tag_height(appendix_tab);
            };
            appendix_tab.SelectionChanged += (sender, e) =>
            {
                var item = appendix_tab.SelectedItem as TabItem;
                // A cleared selection or a headerless tab is not reported.
                if (item?.Header != null)
                    SendActionNew(item, e.Source);
            };

            // When hidden, tab_index goes back to 0.
            newsTabItem.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue == true)
                {
                    info_box.Visibility = Visibility.Visible;
                }
                else
                    tab_index = 0;
            };
            return appendix_tab;
        }

        private DockPanel MakeCenterWidget()
        {
            DockPanel down_content_panel = new DockPanel();
            //设置页面的动态值
            //设置页面的动态值
            brief_board = ModuleHost.CreateWidget(WidgetKeys.SecurityBriefBoard);
            brief_board.CastGroup = WidgetGroups.InLayout;
            // Stacked under the quote board, separated by a 1-pixel top border.
            var EffectWid = ModuleHost.CreateWidget(WidgetKeys.MoneyMakingEffect);
            EffectWid.CastGroup = WidgetGroups.InLayout;
            EffectWid.BorderThickness = new Thickness(0, 1, 0, 0);
            (security_header as IConstituentStock).UpdateAvgHandle += (lastPrice) =>
            {
                (EffectWid as ISetLastPrice).LastPrice = lastPrice;
            };
            // Both are docked to the top of the panel, quote board first.
            down_content_panel.AddChild(brief_board, Dock.Top);
            down_content_panel.AddChild(EffectWid, Dock.Top);
            return down_content_panel;
        }

        private Widget MakeCapitalFlow()
        {
            // The capital-flow plugin is shown without its art canvas, with the canvas height set
            // to 230.
            var plugin_zijin = PluginInfoFactory.CreatePlugin("CapitalFlowMT").AsWidget();
            plugin_zijin.CastGroup = WidgetGroups.InLayout;
            (plugin_zijin as IShowArtCanvas).isShowArtCanvas = false;
            (plugin_zijin as IShowArtCanvas).SetArtCanvasHeight(230);
            return plugin_zijin;
        }

        WeldalioTabControl MakeRightBottomWidget()
        {
            //创建行情子页下部的成分股展示区域Widget（涨停个股 一字板除外，今日涨停个股，两天涨停个股）
            WeldalioTabControl m_zhangting_toko = new WeldalioTabControl();
            // The tooltips state each grid's scope; each tab holds its own LimitUpperGrid told its
            // type through ISetGridType.
            TabItem Zhangting_item = new TabItem() { Header = new TextBlock() { Text = "昨日涨停个股",ToolTip = "昨日涨停，一字板个股除外"} };
            var limitupperRightTopGrid = ModuleHost.CreateWidget(WidgetKeys.LimitUpperGrid);
            limitupperRightTopGrid.CastGroup = WidgetGroups.InLayout;
            (limitupperRightTopGrid as ISetGridType).limitUpperType = LimitUpperType.YestardayUpper;
            Zhangting_item.Content = limitupperRightTopGrid;
            TabItem allztgp_item = new TabItem() { Header = new TextBlock { Text = "今日涨停个股", ToolTip = "今日所有涨停个股" } };
            var limitupperRightTop3Grid = ModuleHost.CreateWidget(WidgetKeys.LimitUpperGrid);
            limitupperRightTop3Grid.CastGroup = WidgetGroups.InLayout;
            (limitupperRightTop3Grid as ISetGridType).limitUpperType = LimitUpperType.AllUpper;
            allztgp_item.Content = limitupperRightTop3Grid;
            TabItem itmeConsec2Boards = new TabItem() { Header = new TextBlock { Text = "连续两天涨停", ToolTip = ("连续涨停2天（包含今天）及以上的个股") } };
            var limitupperRightTop2Grid = ModuleHost.CreateWidget(WidgetKeys.LimitUpperGrid);
            limitupperRightTop2Grid.CastGroup = WidgetGroups.InLayout;
            (limitupperRightTop2Grid as ISetGridType).limitUpperType = LimitUpperType.Consect2Board;
            itmeConsec2Boards.Content = limitupperRightTop2Grid;
            // Tab order is yesterday's limit-ups, today's limit-ups, then two or more consecutive
            // days.
            m_zhangting_toko.Items.Add(Zhangting_item);
            m_zhangting_toko.Items.Add(allztgp_item);
            m_zhangting_toko.Items.Add(itmeConsec2Boards);


            return m_zhangting_toko;
            
        }
        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            // An invalid or null security returns before pre_args or the page changes.
            var se = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (Security.IsNullOrBad(se))
            {
                return;
            }
            pre_args = e.Parameter as KeyboardElfResultCastArgs;
            // ChangePage runs for every valid cast, even one that repeats the current security.
            ChangePage(pre_args);
            // A repeated security skips reassignment and the warn-controller update.
            if (!security.Equals(se))
            {
                security = se;
                StockWarn.WarnController.Instance.Security = se;
            }
           
                //先判断有没有选中的标签
                if (BottomContainer.SelectedIndex < 0 && IsVisible)
                {
                    //如果没有选中的标签，则遍历处理，得到可见的第一个Tab，并设置选中状态
                    foreach (TabItem nextitem in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                    {
                        // Selection is restored only while the page is visible; the first visible
                        // tab is chosen.
                        nextitem.IsSelected = true;
                        break;
                    }
                    //以防万一，如果select仍为-1，则设置其为第一个
                    if (BottomContainer.SelectedIndex < 0)
                    {
                        // No visible tab was found, so index 0 is chosen.
                        BottomContainer.SelectedIndex = 0;
                    }
                }
                //以防万一，如果没有头，且高度为26（没有收缩），则强制收缩
                if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
                {
                    // At the header-only height of 26 the selection is cleared, so the strip stays
                    // collapsed.
                    BottomContainer.SelectedIndex = -1;
                }
            

        }
    }
}
