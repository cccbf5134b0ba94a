/*
 * Builds a US-stock quotation sub-page. The left side has a chart area above a bottom news tab,
 * and the right column holds a tape toolbar, a quotation board and a trading-history widget. The
 * constructor builds this layout once, registers the chart container under the page name with the
 * draw-line tools, and sets the root as the page's Content. Security picks from the keyboard come
 * in through handled_keyboard_event, which updates the shared security, keeps a bottom tab
 * selected, and may reset the chart to the trend view.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Product.Voyager
{
    public class UsaStockSubPage : QuotationSubPage, ISubPageHandlers
    {
        /// <summary>
        /// Assigned only in create_status_board, which the constructor calls once.
        /// </summary>
        private Widget brief_board;
        /// <summary>
        /// Replaced only when an incoming security passes the IsBad check, so it holds the last
        /// accepted arguments.
        /// </summary>
        private KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();

        public UsaStockSubPage(string Key)
        {
            // Key serves as page_name and is also passed to create_tape_toolbar.
            page_name = Key;
            var 中部 = this.MakeRootLayouter(); // top_layouter
            // Child_0 takes the star-sized left share and Child_1 the auto-sized right part, which
            // is sized by the tape grid's content.
            中部.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            var left_layouter = 中部.Child_0; // 中部左侧控件区
            // Charts fill the remaining height, and the tag area below sizes to BottomContainer's
            // fixed height of 180.
            left_layouter.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            right_layouter = 中部.Child_1; // 中部右侧控件区

            var charts_layouter = left_layouter.Child_0; // 内容区
            var tag_layouter = left_layouter.Child_1;

            trendindicator = new List<string>() { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack, indictorskeys.MacdPack, indictorskeys.KdjPack, indictorskeys.RsiPack };
            candleindicator = new List<string>() { indictorskeys.CandlePack, indictorskeys.candle_volume_pack, indictorskeys.CandleMaPack, indictorskeys.CandleMacdPack,
                                indictorskeys.CandleKdjPack, indictorskeys.CandleBollPack, indictorskeys.CandleBbiPack, indictorskeys.Candle9ZhuanPack,
                                indictorskeys.CandleDkxPack, indictorskeys.CandleRsiPack, indictorskeys.CandleBiasPack, indictorskeys.CandleExpmaPack,
                                indictorskeys.CandleWrPack, indictorskeys.CandleAsiPack, indictorskeys.CandleVrPack, indictorskeys.CandleCciPack,
                                indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack };

            ChartGridModule = MakeChartContainer(); // 创建图形各种组合的容器
            // The chart container is keyed by page_name, so the draw-line tools reach this page's
            // chart group through the same name.
            DrawLineTools_instance.instance.dic_pagename_to_chartgroup_widget.Add(page_name, ChartGridModule);
            charts_layouter.SetContent(ChartGridModule);

            BottomContainer = MakeBottomContainer(); // 中部下侧控件区，资讯组件
            BottomContainer.Height = 180;
            tag_layouter.SetContent(BottomContainer);
            ShowBottomContainer = true;

            // The tape grid sits in star column 0, while the two Auto columns take only the width
            // of any content placed in them.
            right_grid.AddColumn(new GridLength(100, GridUnitType.Star)); // 右侧有盘口，明细
            right_grid.AddColumn(GridLength.Auto);
            right_grid.AddColumn(GridLength.Auto);
            // Row 1 gets the status board and row 2 the trading-history box, which stretches to
            // fill the rest of the height.
            tape_grid.AddRows(GridLength.Auto, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            Grid.SetColumn(tape_grid, 0);
            right_grid.Children.Add(tape_grid);
            right_layouter.SetContent(right_grid);

            tape_grid.MinWidth = 252;

            create_tape_toolbar(Key);
            var status = create_status_board();
            status.Margin = new Thickness(0, 0, 0, 1);
            Grid.SetRow(status, 1);
            tape_grid.Children.Add(status);
            var box = new WidgetContainer(true);
            var temp = ModuleHost.GetViewableModule(InternalKeys.TradingHistory).CreateWidget();
            temp.CastGroup = WidgetGroups.InLayout;
            box.SetSingleWidget(temp, "Common.Brief", "明细");
            Grid.SetRow(box, 2);
            tape_grid.Children.Add(box);

            this.Content = 中部;
        }

        private WidgetContainer MakeBottomContainer() // 创建全屏下底部选项卡和资讯框
        {
            var appendix_tab = new WidgetContainer(false);
            var info_box = ModuleHost.GetViewableModule(InternalKeys.NewsBox).CreateWidget();

            info_box.CastGroup = WidgetGroups.InLayout;
            var tab = new TabItemAnimation("Product.Info", null, appendix_tab) { Content = info_box, Name = "资讯" };
            appendix_tab.Items.Add(tab);
            // Pressing the tab lets set_tag_height adjust this container's height.
            tab.PreviewMouseDown += (sender, e) => { set_tag_height(appendix_tab); };
            // When the tab shows, the news widget is made visible again, and when it hides,
            // tab_index goes back to 0.
            tab.IsVisibleChanged += (sender, e) =>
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

        private WidgetContainer create_status_board()
        {
            brief_board = ModuleHost.GetViewableModule(InternalKeys.SecurityBriefBoard).CreateWidget();
            brief_board.CastGroup = WidgetGroups.InLayout;
            var box = new WidgetContainer(true);
            box.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口");
            return box;
        }

        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            var parameter = (e.Parameter as KeyboardElfResultCastArgs);
            var new_security = parameter.new_security;

            // A bad security is ignored, leaving security, pre_args and the tab state unchanged.
            if (new_security.IsBad)
            {
                return;
            }

            pre_args = e.Parameter as KeyboardElfResultCastArgs;

            security = new_security;
            StockWarn.GetInstance.security = new_security;

            // With no tab selected, the first visible tab is picked, and index 0 is forced if none
            // is visible.
            if (BottomContainer.SelectedIndex < 0)
            {
                foreach (TabItem tab in from TabItem nextitem in BottomContainer.Items where nextitem.IsVisible select nextitem)
                {
                    tab.IsSelected = true;
                    break;
                }
                if (BottomContainer.SelectedIndex < 0)
                {
                    BottomContainer.SelectedIndex = 0;
                }
            }
            // If the tag content is hidden and the height is exactly 26, the selection made above
            // is cleared again.
            if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }

            // Only these four origins can reset the chart, and only while the page is hidden,
            // which switches it to the "TREND" page; other origins keep the current chart page.
            if (pre_args.from_type == where_from_type.SYSTEM
                || pre_args.from_type == where_from_type.HISTORY
                || pre_args.from_type == where_from_type.FILTER
                || pre_args.from_type == where_from_type.CONTRACT_MONTH_MARKET)
            {
                if (!this.IsVisible)
                {
                    (ChartGridModule as IQuotationChartSet).change_page("TREND");
                }
            }
            // Set on every accepted security, whatever happened to the tab selection.
            ShowBottomContainer = true;
        }
    }
}
