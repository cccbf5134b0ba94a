/*
 * Builds a quotation sub-page and switches it to securities chosen through the keyboard elf. The
 * constructor splits the root layout into two areas. A star-sized area holds the chart container
 * above a tabbed news container. An auto-sized right area holds the tape grid with a quotation
 * board and a trade history list. The chart container is registered under the page name in the
 * shared drawing tool dictionary. handled_keyboard_event assigns the new security, passes it to
 * the warning singleton, keeps a bottom tab selected unless the strip is folded, and resets a
 * hidden page's chart to the trend view for certain sources.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Weldalio.Sdk;
using Weldalio;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Input;
using System.Linq;
using Weldalio.Sdk.Controls;
using F = Weldalio.Sdk.QuickBrushes;
using xy = Weldalio.ProfileSourceString;

namespace Product.Voyager
{
    public class ExchangeSubPage : QuotationSubPage, ISubPageHandlers
    {
        /// <summary>
        /// Quotation board widget, created and assigned only in create_status_board.
        /// </summary>
        private Widget brief_board;
        /// <summary>
        /// Last accepted keyboard elf arguments. They are replaced only for valid securities, and
        /// their source type decides whether the chart resets.
        /// </summary>
        private KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();
        #region 构造析构方法事件响应等

        /// <summary>
        /// ctor
        /// </summary>
        public ExchangeSubPage(string Key) 
        {
            // page_name keys the chart container registration below, so it must be set first.
            page_name = Key;

            #region layout
            /*
             *                     
             *  page-----------------------------------------
             *   # ------------------                        
             *   ||                  |                        
             *   ||    chart       |  tape info             
             *   ||    widget      |  widget                
             *   ||                  |                        
             *   |------------------                        
             *   |-f10--------------|                        
             *   ||                  |                        
             *   | chart sys texts  |                        
             *   |                  | 
             *  pagebase--------- */

            RecursiveLayouter layout = this.MakeRootLayouter();
            // Child_0 takes the star width and holds the chart and the bottom tabs; Child_1 is
            // auto-sized and becomes right_layouter.
            layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);

            RecursiveLayouter right_container_layout = layout.Child_0;
            // Splits Child_0 vertically: the chart on top takes the remaining height, and the
            // bottom container takes its own height.
            right_container_layout.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);

            this.right_layouter = layout.Child_1;

            RecursiveLayouter middle_layout = right_container_layout.Child_0;
            RecursiveLayouter bottom_layout = right_container_layout.Child_1;

            this.trendindicator = new List<string> {indictorskeys.TrendAndMaPack, indictorskeys.BeatPack, indictorskeys.MacdPack};
            this.candleindicator = new List<string>{
                indictorskeys.CandlePack,
                indictorskeys.candle_volume_pack,
                indictorskeys.CandleMaPack,
                indictorskeys.CandleMacdPack,
                indictorskeys.CandleKdjPack,
                indictorskeys.CandleBollPack,
                indictorskeys.CandleBbiPack,
                indictorskeys.Candle9ZhuanPack,
                indictorskeys.CandleDkxPack,
                indictorskeys.CandleRsiPack,
                indictorskeys.CandleBiasPack,
                indictorskeys.CandleExpmaPack,
                indictorskeys.CandleWrPack,
                indictorskeys.CandleAsiPack,
                indictorskeys.CandleVrPack,
                indictorskeys.CandleCciPack,
                indictorskeys.CandleEnePack,
                indictorskeys.CandleDmiPack
            };
            this.ChartGridModule = this.MakeChartContainer(); // 还是默认策略
            // Dictionary.Add throws if this page name is already registered, so each page key can
            // be constructed only once while its entry remains.
            DrawLineTools_instance.instance.dic_pagename_to_chartgroup_widget.Add(page_name, this.ChartGridModule);

            middle_layout.SetContent(this.ChartGridModule);

            // 底部
            this.BottomContainer = this.MakeBottomContainer();
            // The bottom tabs start 180 high and are shown.
            BottomContainer.Height = 180;
            bottom_layout.SetContent(this.BottomContainer);
            ShowBottomContainer = true;

            #region 右侧布局
            // The right grid has a star column holding tape_grid and two auto columns.
            this.right_grid.AddColumn(new GridLength(100, GridUnitType.Star));
            this.right_grid.AddColumn(GridLength.Auto);
            this.right_grid.AddColumn(GridLength.Auto);

            // Two auto-height rows and a star row. The status board takes row 1, and the trade
            // history fills the remaining height in row 2.
            this.tape_grid.AddRows(
                GridLength.Auto,
                GridLength.Auto,
                new GridLength(100, GridUnitType.Star)
                );

            Grid.SetColumn(tape_grid, 0);
            right_grid.Children.Add(tape_grid);

            // 整体右侧作为要显示部件，放到右侧布局上
            this.right_layouter.SetContent(right_grid);

            #region tape toolbar
            //创建工具栏条
            create_tape_toolbar(Key);
            #endregion

            var status_board = create_status_board();
            // A 1-pixel bottom gap separates the board from the history below it.
            status_board.Margin = new Thickness(0, 0, 0, 1);
            Grid.SetRow(status_board, 1);
            tape_grid.Children.Add(status_board);

            WidgetContainer trade_history_board = new WidgetContainer(true);
            var brief = ModuleHost
                .GetViewableModule(InternalKeys.TradingHistory)
                .CreateWidget();
            brief.CastGroup = WidgetGroups.InLayout;
            trade_history_board.SetSingleWidget(brief, "Common.Brief", "明细", Visibility.Visible);
            Grid.SetRow(trade_history_board, 2);
            tape_grid.Children.Add(trade_history_board);

            this.Content = layout;
            
            // 指数行情不允许切换成 k 线图
            this.btn_lgt.Visibility = Visibility.Collapsed;
            #endregion
            #endregion
        }

        /// <summary>
        /// 底部附加容器
        /// </summary>
        /// <returns>附加容器</returns>
        private WidgetContainer MakeBottomContainer()
        {
            WidgetContainer appendix_tab = new WidgetContainer(false);
            Widget info_box = ModuleHost.GetViewableModule(InternalKeys.NewsBox).CreateWidget();
            info_box.CastGroup = WidgetGroups.InLayout;
            TabItemAnimation tab_block = new TabItemAnimation("Product.Info", null, appendix_tab) { Content = info_box, Name = "资讯" };
            appendix_tab.Items.Add(tab_block);
            // set_tag_height runs on PreviewMouseDown, before the tab itself handles the press.
            tab_block.PreviewMouseDown += (sender, e) => set_tag_height(appendix_tab);
            tab_block.IsVisibleChanged += (sender, e) =>
            {
                // Becoming visible shows the news widget again; becoming hidden resets tab_index
                // to 0.
                if ((bool)e.NewValue) // 不考虑第一次手动设置激活的情况
                    (info_box).Visibility = Visibility.Visible;
                else
                    tab_index = 0;
            };

            return appendix_tab;
        }

        /// <summary>
        /// 创建状态板
        /// </summary>
        /// <returns>状态板</returns>
        private WidgetContainer create_status_board()
        {
            brief_board = ModuleHost
                .GetViewableModule(InternalKeys.SecurityBriefBoard)
                .CreateWidget();
            brief_board.CastGroup = WidgetGroups.InLayout;

            WidgetContainer status_board = new WidgetContainer(true);
            status_board.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", Visibility.Visible);
            return status_board;
        }
        #endregion

        #region 键盘精灵
        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter must be KeyboardElfResultCastArgs. Anything else yields null
            // and throws here.
            Security new_security = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (new_security.IsBad) // 如果证券不合法，直接返回
                return;
            // The arguments are stored only after the validity check, so an invalid security
            // leaves pre_args and security unchanged.
            this.pre_args = e.Parameter as KeyboardElfResultCastArgs;
            this.security = new_security;

            //暴量直跌预警 准备数据
            StockWarn.GetInstance.security = new_security;

            // With no tab selected, the first visible tab is chosen. If none is visible, index 0
            // is selected anyway.
            if (BottomContainer.SelectedIndex < 0)
            {
                foreach (TabItem nextitem in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    nextitem.IsSelected = true;
                    break;
                }
                if (BottomContainer.SelectedIndex < 0)
                    BottomContainer.SelectedIndex = 0;
            }

            // 在收起标签内容的情况下
            if(!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }
            // For these four sources, a page that is not visible has its chart switched to TREND,
            // so it opens on the trend view when shown.
            if (pre_args.from_type == where_from_type.FromGridCell ||
                pre_args.from_type == where_from_type.FromIndexBlock ||
                pre_args.from_type == where_from_type.DoubleClickQuote ||
                pre_args.from_type == where_from_type.FromLastVisited)
            {
                if (!this.IsVisible)
                    (this.ChartGridModule as IQuotationChartSet).change_page("TREND");
            }
            // The bottom container is shown again at the end of every accepted switch.
            ShowBottomContainer = true;
        }
        #endregion
    }
}
